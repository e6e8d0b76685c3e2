/*
 * Moves this object's rigidbody along a circle of radius 2 around the world origin on the y=0
 * plane.
 */
using UnityEngine;

public class ArenaMove : MonoBehaviour {
	
	private float angle;
	private float radius = 2.0f;
	



	// Update is called once per frame
	void Update () {
		// Lerping toward angle+1 at 0.2 adds 0.2 degrees per frame.
		angle = Mathf.LerpAngle(angle, angle + 1, 0.2f);
		Vector3 nextPos = Vector3.Lerp(transform.position, new Vector3(radius * Mathf.Cos(angle * Mathf.Deg2Rad), 0.0f, radius * Mathf.Sin(angle * Mathf.Deg2Rad)), 0.005f);
		rigidbody.MovePosition(nextPos);

	}




}
