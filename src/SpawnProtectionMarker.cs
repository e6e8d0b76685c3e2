using UnityEngine;

/// <summary>
/// Defines where the player's spawn protection marker should be displayed
/// </summary>
public class SpawnProtectionMarker : MonoBehaviour
{
	/// <summary>
	/// The view port distance from player.
	/// </summary>
	public float ViewPortDistanceFromPlayer = 0.1f;

	/// <summary>
	/// The fade out speed.
	/// </summary>
	public float FadeOutSpeed = 1.0f;

	/// <summary>
	/// The comp_ player transfrom component.
	/// </summary>
	private Transform comp_PlayerTransfrom;

	/// <summary>
	/// The comp_ transform component.
	/// </summary>
	private Transform comp_Transform;

	/// <summary>
	/// The comp_ sprite renderer component.
	/// </summary>
	private SpriteRenderer comp_SpriteRenderer;

	/// <summary>
	/// The main camera transfrom.
	/// </summary>
	private Transform mainCameraTransfrom;

	/// <summary>
	/// The main camera.
	/// </summary>
	private Camera mainCamera;

	/// <summary>
	/// The interpolated color.
	/// </summary>
	private Color interpolatedColor;

	/// <summary>
	/// Whether this instance is enabled
	/// </summary>
	private bool _enabled;

	/// <summary>
	/// The view port.
	/// </summary>
	private Vector3 viewPort;



	/// <summary>
	/// Start function, which holds all components needed for this script
	/// </summary>
	void Start()
	{
		this.mainCamera = Camera.main;
		this.comp_Transform = transform;
		this.mainCameraTransfrom = mainCamera.transform;
		// The marker must be a child of the player; its parent transform is the position it
		// follows.
		this.comp_PlayerTransfrom = comp_Transform.parent;
		this.interpolatedColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		this.comp_SpriteRenderer = GetComponent<SpriteRenderer>();
	}



	/// <summary>
	/// Update function, displaying the spawn proection marker on player's position
	/// </summary>
	void Update()
	{
		if (_enabled)
		{
			if (comp_SpriteRenderer.color.a < 1.0f)
			{
				// Lerping toward 1.05 instead of 1 lets alpha reach 1 in finite time, so the
				// branch ends instead of approaching 1 forever.
				interpolatedColor.a = Mathf.Lerp(interpolatedColor.a, 1.05f, FadeOutSpeed * Time.deltaTime);
				comp_SpriteRenderer.color = interpolatedColor; 
			}

			// The sprite faces the camera like a billboard.
			this.comp_Transform.rotation = Quaternion.LookRotation(-mainCameraTransfrom.forward);
			// Working in viewport space keeps the marker a fixed fraction of the screen above the
			// player, whatever the camera distance; 0.1 is one tenth of the screen height.
			this.viewPort = mainCamera.WorldToViewportPoint(comp_PlayerTransfrom.position);
			this.viewPort.y += ViewPortDistanceFromPlayer;
			// The marker is placed 2 units in front of the camera, so it is drawn in front of the
			// scene.
			this.viewPort.z = 2.0f;
			this.comp_Transform.position = mainCamera.ViewportToWorldPoint(viewPort);
		}
	}
	


	/// <summary>
	/// Enables or disables the marker
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> then the marker will be displayed.</param>
	public void Enable(bool enabled)
	{
		this._enabled	   	    = enabled;
		this.comp_SpriteRenderer.enabled  = enabled;
		// Each enable restarts the fade from fully transparent. Start must have run before this
		// call, or the renderer is still null.
		this.comp_SpriteRenderer.color    = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		this.interpolatedColor 	  		  = comp_SpriteRenderer.color;
	}
}
