using UnityEngine;

/// <summary>
/// Script, defining the rotation movement of the double-hit force power-up effect
/// </summary>
public class EffectRotation : MonoBehaviour {

	/// <summary>
	/// The movement speed of the power-up effect.
	/// </summary>
	public float MovementSpeed = 1.0f;

	/// <summary>
	/// The distance from the center.
	/// </summary>
	private float distanceFromCenter = 0.65f;

	/// <summary>
	/// The current location value.
	/// </summary>
	private float currentLocationValue;

	/// <summary>
	/// The local position of the effect.
	/// </summary>
	private Vector3 localPos = new Vector3();



	/// <summary>
	/// Update every frame.
	/// </summary>
	void Update()
	{
		// The value cycles through 0 to 4, one unit per side of a square; the movement speed is in
		// sides per second.
		currentLocationValue = Time.time * MovementSpeed % 4;

		// Each branch walks one side of a 1.3-wide square centred on the parent, from corner to
		// corner at ±0.65.
		if (currentLocationValue <= 1)
		{
			localPos.x = distanceFromCenter;
			localPos.z = currentLocationValue * 1.3f - distanceFromCenter;
			
			transform.localPosition = localPos;
		}
		else if (currentLocationValue <= 2)
		{
			localPos.z = distanceFromCenter;
			localPos.x = distanceFromCenter - 1.3f * (currentLocationValue - 1);

			transform.localPosition = localPos;
		}
		else if (currentLocationValue <= 3)
		{
			localPos.x = -distanceFromCenter;
			localPos.z = distanceFromCenter - 1.3f * (currentLocationValue - 2);
			
			transform.localPosition = localPos;
		}
		else
		{
			localPos.z = -distanceFromCenter;
			localPos.x = 1.3f * (currentLocationValue - 3) - distanceFromCenter;
			
			transform.localPosition = localPos;
		}
	}
}
