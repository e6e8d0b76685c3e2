/*
 * Shows a sprite pinned to a screen edge while the VisibilityTester renderer is off camera,
 * pointing toward the parent object. Start caches components, tints the sprite and records the
 * screen ratios. Each Update first refreshes those ratios after a resize. It then turns the
 * parent's horizontal offset from the "Arena"-tagged object into an angle and picks a screen edge
 * from that angle. Finally it places the sprite at the matching viewport point, two units in front
 * of the main camera.
 */
using UnityEngine;

public class DirectionMarker : MonoBehaviour {

	public GameObject VisibilityTester;
	public float ViewPortDistanceFromPlayer = 0.1f;
	
	
	
	private Transform comp_PlayerTransform;
	private GameObject comp_Arena;
	
	private Renderer comp_PlayerRenderer;
	private Transform comp_Transform;
	private SpriteRenderer comp_SpriteRenderer;
	
	private Renderer visibilityTesterRenderer;
	private Transform mainCameraTransform;
	private Camera mainCamera;
	
	private Vector3 viewPort;
	private Vector2 viewPort2D;
	
	private float viewPortAngle;
	private float screenRatioHtW;
	private float screenRatioWtH;
	private float lastWidth;
	private float lastHeight;
	
	
	void Start()
	{		mainCamera = Camera.main;
			comp_Transform = transform;
			mainCameraTransform = mainCamera.transform;
			comp_PlayerTransform = comp_Transform.parent;
			visibilityTesterRenderer = VisibilityTester.renderer;
			comp_SpriteRenderer = GetComponent<SpriteRenderer>();
			comp_SpriteRenderer.enabled = false;
			// The parent must carry a MeshRenderer, whose shared material colour tints the marker.
			comp_SpriteRenderer.color = comp_PlayerTransform.GetComponent<MeshRenderer>().sharedMaterial.color;
			
			comp_Arena = GameObject.FindGameObjectWithTag("Arena");
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			screenRatioHtW = (float)Screen.height / Screen.width;
			screenRatioWtH = (float)Screen.width / Screen.height;
			
	}
	
	
	
	// Update is called once per frame
	void Update () 
	{
			// Ratios are refreshed whenever the width or the height changes.
			if(lastWidth != Screen.width || lastHeight != Screen.height)
			{
				screenRatioHtW = (float)Screen.height / Screen.width;
				screenRatioWtH = (float)Screen.width / Screen.height;
				lastWidth = Screen.width;
				lastHeight = Screen.height;
			}
		
			// isVisible is false only when no camera renders the tester, so the marker appears
			// just then.
			if(!visibilityTesterRenderer.isVisible)
			{
				
				if(!comp_SpriteRenderer.enabled){comp_SpriteRenderer.enabled = true;}
				// Face the camera, then roll by the parent's yaw minus 180 so the sprite turns
				// with the parent's heading.
				comp_Transform.rotation = Quaternion.LookRotation(-mainCameraTransform.forward);
				comp_Transform.Rotate(0.0f,0.0f,comp_PlayerTransform.rotation.eulerAngles.y-180);
				
				
				viewPort2D.x = comp_PlayerTransform.position.x - comp_Arena.transform.position.x;
				viewPort2D.y = comp_PlayerTransform.position.z - comp_Arena.transform.position.z;
				
				// Vector2.Angle is unsigned (0 to 180), so the next line negates it for offsets
				// with negative z, giving -180 to 180.
				viewPortAngle = (Vector2.Angle(Vector2.right,viewPort2D));
				
				if(viewPort2D.y < 0){viewPortAngle *= (-1);}
				// The bands are symmetric because 29.358 plus 150.642 equals 180; this one maps to
				// the top edge.
				if(viewPortAngle >= 29.358f && viewPortAngle < 150.642f)
				{
					viewPort2D.y = 0.965f;
					if(viewPortAngle == 90)
					{
						viewPort2D.x = 0.5f;
					}
					else{
						// For example, at 45 degrees on a 1920x1080 screen the ratio is 0.5625, so
						// x = 0.5 + 0.5*0.5625/1 = 0.78125.
						viewPort2D.x = 0.5f + 0.5f * screenRatioHtW / Mathf.Tan(viewPortAngle*Mathf.Deg2Rad);
						viewPort2D.x = Mathf.Clamp(viewPort2D.x , 0.023f, 0.978f);
					}
				}
				else if(viewPortAngle >= 150.642f || viewPortAngle <= -150.642f)
				{
					viewPort2D.x = 0.023f;
					if(viewPortAngle == 180 || viewPortAngle == -180)
					{
						viewPort2D.y = 0.5f;
					}
					else{
						viewPort2D.y = 0.5f + -0.5f * screenRatioWtH * Mathf.Tan(viewPortAngle*Mathf.Deg2Rad);
						viewPort2D.y = Mathf.Clamp(viewPort2D.y , 0.035f, 0.965f);
					}
				}
				else if(viewPortAngle > -29.358f && viewPortAngle < 29.358f)
				{
					viewPort2D.x = 0.978f;
					if(viewPortAngle == 0)
					{
						viewPort2D.y = 0.5f;
					}
					else{
						// For example, at 10 degrees on 1920x1080, tan is about 0.176, so y is
						// about 0.5 + 0.5*1.778*0.176 = 0.657.
						viewPort2D.y = 0.5f + 0.5f * screenRatioWtH * Mathf.Tan(viewPortAngle*Mathf.Deg2Rad);
						viewPort2D.y = Mathf.Clamp(viewPort2D.y , 0.035f, 0.965f);
					}
				}
				else
				{
					viewPort2D.y = 0.035f;
					if(viewPortAngle == -90)
					{
						viewPort2D.x = 0.5f;
					}
					else{
						viewPort2D.x = 0.5f + -0.5f * screenRatioHtW / Mathf.Tan(viewPortAngle*Mathf.Deg2Rad);
						viewPort2D.x = Mathf.Clamp(viewPort2D.x , 0.023f, 0.978f);
					}
				}
				viewPort.x = viewPort2D.x;
				viewPort.y = viewPort2D.y;
				// A viewport z of 2 places the marker two world units in front of the camera.
				viewPort.z = 2.0f;
				
				comp_Transform.position = mainCamera.ViewportToWorldPoint(viewPort);
				
			}
			else
			{
				if(comp_SpriteRenderer.enabled){comp_SpriteRenderer.enabled = false;}
			}
	
	
	
	}
	
	

}
