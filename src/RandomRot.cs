using UnityEngine;

/// <summary>
/// Script, defining a random rotation for the spawn protection markers
/// </summary>
public class RandomRot : MonoBehaviour {
	
	/// <summary>
	/// The minimum rotation speed from each axis
	/// </summary>
	public Vector3 RotationMinSpeed;
	

	/// <summary>
	/// The maximum rotation speed from each axis.
	/// </summary>
	public Vector3 RotationMaxSpeed;
	
	/// <summary>
	/// The actual rotation used every frame.
	/// </summary>
	public Vector3 rotation;

	

	/// <summary>
	/// Start function, picking a random rotation within the given speed range.
	/// </summary>
	void Start()
	{
		// Each axis speed is drawn once at start, so every marker spins at its own fixed rate; a
		// minimum above its maximum still gives a value between the two.
		rotation = new Vector3(Random.Range(RotationMinSpeed.x, RotationMaxSpeed.x),
		                       Random.Range(RotationMinSpeed.y, RotationMaxSpeed.y),
		                       Random.Range(RotationMinSpeed.z, RotationMaxSpeed.z));
	}



	/// <summary>
	/// Update function
	/// </summary>
	void Update () {
		// Speeds are in degrees per second around world axes.
		transform.Rotate(rotation * Time.deltaTime, Space.World);
	}
}
