using UnityEngine;

/// <summary>
/// Script, defining the rotation movement of the slap power-up effect
/// </summary>
public class EffectRotation2 : MonoBehaviour {

	/// <summary>
	/// The movement speed of the power-up effect.
	/// </summary>
	public float MovementSpeed = 1.0f;

	/// <summary>
	/// The radius.
	/// </summary>
	public float Radius = 0.8f;

	/// <summary>
	/// The local position of the effect.
	/// </summary>
	private Vector3 localPos = new Vector3();



	/// <summary>
	/// Update every frame.
	/// </summary>
	void Update()
	{
		// Moves on a circle of Radius around the parent in its local XZ plane; the speed is in
		// radians per second.
		localPos.x = Mathf.Cos(MovementSpeed * Time.time) * Radius;
		localPos.z = Mathf.Sin(MovementSpeed * Time.time) * Radius;

		transform.localPosition = localPos;
	}
}
