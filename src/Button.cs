using UnityEngine;
using System.Collections;

/// <summary>
/// Script for main menu button animation. 
/// </summary>
public class Button : MonoBehaviour {

	/// <summary>
	/// The effect to play, when pressing a button.
	/// </summary>
	public Transform effectToPlay;

	/// <summary>
	/// The effect position.
	/// </summary>
	public Vector3 effectPos;

	/// <summary>
	/// The effect angle.
	/// </summary>
	public float effectAngle;



	/// <summary>
	/// Function to add mouse down event. 
	/// </summary>
	void OnMouseDown()
	{
		StartCoroutine(PlayEffect());
	}
	
	

	/// <summary>
	/// Plays the effect after a short delay.
	/// </summary>
	IEnumerator PlayEffect()
	{
		// Waits 0.4 seconds so the effect starts after the button's own animation.
		yield return new WaitForSeconds(0.4f);

		// The effect is placed in world space and is not parented to the button.
		Instantiate(effectToPlay,
		            effectPos,
		            Quaternion.Euler(effectAngle, 0.0f, 0.0f));
	}
}
