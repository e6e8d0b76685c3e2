/*
 * When a "Player"-tagged object hits it, plays its sound, calls the player's UnJoint and pushes
 * the player away.
 */
using UnityEngine;

public class LightningBall : MonoBehaviour
{
	
	private Player playerTriggered;
	AudioSource comp_AudioSource;
	
	public float PushForce = 10.0f;
	private string playerTag = "Player";
	
	// Use this for initialization
	void Start()
	{
		comp_AudioSource = GetComponent<AudioSource> ();
	}

	
	void OnCollisionEnter(Collision collision){
	if(collision.gameObject.tag == playerTag){
		comp_AudioSource.Play();
		
		playerTriggered = collision.gameObject.GetComponent<Player>();
		
		playerTriggered.UnJoint();
		
		// The impulse scales with the distance between the two centres; for example, 1.5 units
		// apart with PushForce 10 gives a magnitude of 15.
		playerTriggered.Comp_RigidBody.AddForce((playerTriggered.Comp_Transform.position - transform.position)*PushForce,ForceMode.Impulse);
		
	
	
		}
}
}
