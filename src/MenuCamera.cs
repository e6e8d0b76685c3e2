/*
 * Drives a menu camera's transform each frame according to a mode set from outside, defaulting to
 * None, which does nothing. Float and Twist spin the camera with per-axis speeds drawn by
 * RandomizeAnglesAndRotationSpeed, scaled by a shared RotationSpeed multiplier. ArenaSelection,
 * LookUp and MoveTowardArena steer toward per-arena positions and angles. Those arrays must be
 * supplied through SetupArenaSelectionModePositionsAndAngles before SetTargetArena or any of those
 * three modes runs, since each indexes them with the current arena ID.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour {
	
	public float RotationSpeed = 1.0f;
	public float RotationAcceleration = 1.05f;
	public float RotationDeceleration = 0.983f;
	public float MinRotationSpeed = 10.0f;
	public float MaxRotationSpeed = 300.0f;
	public float ArenaSelectionModeMoveSpeed = 10.0f;
	public float ArenaSelectionModeRotationSpeed = 10.0f;

	private Transform tForm;
	private Mode currentMode;
	
	public enum Mode {
	 	None,
	 	Float,
		Twist,
		ArenaSelection,
		MoveTowardArena,
		LookUp
	}
	
	private int currentArenaID;
	
	public Vector3 FloatModeMaxRotationSpeed;
	public Vector3 FloatModeMinRotationSpeed;
	public Vector3 TwistModeMaxRotationSpeed;
	public Vector3 TwistModeMinRotationSpeed;
	
	private Vector3 FloatModeRotationSpeed;
	private Vector3 TwistModeRotationSpeed;
	
	private Vector3[] arenaSelectionModeCamPositions;
	private Vector3[] arenaSelectionModeCamAngles;
	private Vector3 selectedArenaPosition;
	private Quaternion arenaSelectionModeCamTargetRotation;
	private Vector3 lookUpAngles;
	
	void Awake () {
		tForm = transform;
	}
	
	void Update () {
		Act ();
	}
	
	void Act () {
		switch ( currentMode ) {
		case Mode.Float:
			// The multiplier decays by a fixed factor per frame, not per second, until it falls
			// below 1. For example, 300 becomes about 294.9 after one frame at 0.983.
			if ( RotationSpeed >= 1 ) {
				RotationSpeed *= RotationDeceleration;
			}
			tForm.Rotate( FloatModeRotationSpeed * RotationSpeed * Time.deltaTime);
			break;
		case Mode.Twist:
			if ( RotationSpeed < MinRotationSpeed ) {
				RotationSpeed = MinRotationSpeed;
			}
			
			// Growth stops only after the multiplier passes the maximum, so it can overshoot by
			// one step: 290 becomes 304.5 and then stays there.
			if ( RotationSpeed <= MaxRotationSpeed ) {
				RotationSpeed *= RotationAcceleration;
			}
			
			tForm.Rotate( TwistModeRotationSpeed * RotationSpeed * Time.deltaTime );
			break;
		case Mode.LookUp:
				
			// Pitch speed grows 4% per frame from the -1 set when ArenaSelection is entered. If
			// ArenaSelection was never entered, it stays 0 and the camera only turns in yaw.
			lookUpAngles.x *= 1.04f;
			tForm.Rotate ( lookUpAngles * Time.deltaTime, Space.Self );
			tForm.rotation = Quaternion.Euler ( new Vector3( tForm.eulerAngles.x, 
							Mathf.LerpAngle ( tForm.eulerAngles.y, arenaSelectionModeCamAngles[currentArenaID].y, ArenaSelectionModeRotationSpeed * Time.deltaTime ), 
							tForm.eulerAngles.z ) );
			break;
		case Mode.ArenaSelection:
			// Slerp treats both positions as vectors from the world origin. Movement stops once
			// the camera is within 0.05 units of the target.
			if ( Vector3.Distance ( tForm.position, arenaSelectionModeCamPositions[currentArenaID])  >  0.05f ) {
				tForm.position = Vector3.Slerp ( tForm.position, arenaSelectionModeCamPositions[currentArenaID], 
										ArenaSelectionModeMoveSpeed * Time.deltaTime );
			}
			// The raw Euler angles are compared with the stored angles for this arena, but the
			// rotation target keeps only their yaw.
			if ( Vector3.Distance ( tForm.eulerAngles, arenaSelectionModeCamAngles[currentArenaID]) > 0.05f ) {
				tForm.rotation = Quaternion.Lerp ( tForm.rotation, arenaSelectionModeCamTargetRotation, 
									ArenaSelectionModeRotationSpeed * Time.deltaTime );
			}
			break;
		case Mode.MoveTowardArena:
			// A fixed fraction per frame makes this frame-rate dependent, and the camera
			// approaches the arena without ever exactly reaching it.
			tForm.position = Vector3.Lerp ( tForm.position, selectedArenaPosition, 0.003f );
			tForm.rotation = Quaternion.Lerp ( tForm.rotation, arenaSelectionModeCamTargetRotation, ArenaSelectionModeRotationSpeed * Time.deltaTime );
			break;
			
			
		}
			
		
	}
	
	public void SetTargetArena ( int targetArenaID, Vector3 arenaPosition ) {
		currentArenaID = targetArenaID;
		selectedArenaPosition = arenaPosition;
		// The index must be valid in the angle array. Pitch and roll are dropped, so the camera
		// levels out.
		arenaSelectionModeCamTargetRotation = Quaternion.Euler( new Vector3 ( 0, arenaSelectionModeCamAngles[targetArenaID].y, 0 ) );
	}
	
	public void SetupArenaSelectionModePositionsAndAngles ( Vector3[] positions, Vector3[] angles ) {
		arenaSelectionModeCamPositions = positions;
		arenaSelectionModeCamAngles = angles;
	}
	
	public void SetCameraMode ( Mode newMode ) {
		currentMode = newMode;
		switch ( newMode ) {
		// Resets the LookUp pitch speed so that each later LookUp begins slowly.
		case Mode.ArenaSelection: lookUpAngles.x = -1;
			break;
		}
	}
	
	public void RandomizeAnglesAndRotationSpeed () {
		// Relies on Awake having cached tForm.
		tForm.rotation = Random.rotation;
		RandomizeRotationSpeed ();
	}
	
	private void RandomizeRotationSpeed () {
		// Each component is drawn uniformly from [-max, max] and then pushed away from zero by the
		// minimum, which keeps its sign. With max 20, min 5 and a random value of 0.25, the result
		// is -10, which becomes -15. A draw of exactly 0 goes to +min.
		FloatModeRotationSpeed =  new Vector3 ( ( Random.value - 0.5f ) * 2 * FloatModeMaxRotationSpeed.x, 
											( Random.value - 0.5f ) * 2 * FloatModeMaxRotationSpeed.y, 
											( Random.value - 0.5f ) * 2 * FloatModeMaxRotationSpeed.z );
		
		if ( FloatModeRotationSpeed.x < 0 ) {
			FloatModeRotationSpeed.x -= FloatModeMinRotationSpeed.x;
		} else {
			FloatModeRotationSpeed.x += FloatModeMinRotationSpeed.x;
		}
		
		if  ( FloatModeRotationSpeed.y < 0) {
			FloatModeRotationSpeed.y -= FloatModeMinRotationSpeed.y;
		} else {
			FloatModeRotationSpeed.y += FloatModeMinRotationSpeed.y;
		}
		
		if ( FloatModeRotationSpeed.z < 0) {
			FloatModeRotationSpeed.z -= FloatModeMinRotationSpeed.z;
		} else {
			FloatModeRotationSpeed.z += FloatModeMinRotationSpeed.z;
		}
		
		TwistModeRotationSpeed = new Vector3 ( ( Random.value - 0.5f ) * 2 * TwistModeMaxRotationSpeed.x, 
											( Random.value - 0.5f ) * 2 * TwistModeMaxRotationSpeed.y, 
											( Random.value - 0.5f ) * 2 * TwistModeMaxRotationSpeed.z );	
		
		if ( TwistModeRotationSpeed.x < 0 ) {
			TwistModeRotationSpeed.x -= TwistModeMinRotationSpeed.x;
		} else {
			TwistModeRotationSpeed.x += TwistModeMinRotationSpeed.x;
		}
		
		if ( TwistModeRotationSpeed.y < 0 ) {
			TwistModeRotationSpeed.y -= TwistModeMinRotationSpeed.y;
		} else {
			TwistModeRotationSpeed.y += TwistModeMinRotationSpeed.y;
		}
		
		if ( TwistModeRotationSpeed.z < 0 ) {
			TwistModeRotationSpeed.z -= TwistModeMinRotationSpeed.z;
		} else {
			TwistModeRotationSpeed.z += TwistModeMinRotationSpeed.z;
		}
	}
}
