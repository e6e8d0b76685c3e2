/*
 * Forwards each trigger entry on this object to the Player component on its parent transform.
 */
using UnityEngine;

public class HitDetector : MonoBehaviour {

	private Player player;

	// Use this for initialization
	void Start () {
		player = transform.parent.GetComponent<Player>();
	}
	
	void OnTriggerEnter ( Collider collider ) {
		player.OnPlayerHit(collider);
	}
}
