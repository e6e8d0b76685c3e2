using UnityEngine;

/// <summary>
/// Script, defining the rotation of the skybox camera
/// </summary>
public class SkyboxCamera : MonoBehaviour {
	
	/// <summary>
	/// The camera rotation around each axis
	/// </summary>
	public Vector3 Angles;
	
	/// <summary>
	/// Whether this script is active or not
	/// </summary>
	private bool rotate = true;
	
	

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="SkyboxCamera"/> is active.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
	public bool IsActive
	{
		get
		{
			return this.rotate;
		}
		// Writes are ignored; only Activate changes the state.
		set
		{
			// Empty
		}
	}

	
		
	/// <summary>
	/// Update function
	/// </summary>
	void Update()
	{
		if (rotate)
		{
			// Unscaled time keeps the skybox turning while the game is paused with a time scale of
			// zero.
			transform.Rotate(Angles.x * Time.unscaledDeltaTime,
	                 		 Angles.y * Time.unscaledDeltaTime,
	                 		 Angles.z * Time.unscaledDeltaTime,
	                 		 Space.World);
		}
	}
	

	/// <summary>
	/// Activates or deactivates the specified script.
	/// </summary>
	/// <param name="setActive">If set to <c>true</c> then the script will be active.</param>
	public void Activate(bool setActive)
	{
		this.rotate = setActive;
	}

}
