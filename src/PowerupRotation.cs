using UnityEngine;

/// <summary>
/// Power-up script, for adding a rotation to the power-up object
/// </summary>
public class PowerupRotation : MonoBehaviour {

	/// <summary>
	/// The rotation to be rotate on each axis.
	/// </summary>
	public Vector3 Rotation = new Vector3(0.0f, 1.0f, 0.0f);



	/// <summary>
	/// Update function. 
	/// </summary>
	void Update()
	{
		// Rotation is in degrees per second around world axes, so speed does not depend on frame
		// rate or the object's own tilt.
		transform.Rotate(Rotation.x * Time.deltaTime,
		                 Rotation.y * Time.deltaTime,
		                 Rotation.z * Time.deltaTime,
		                 Space.World);
	}
}
