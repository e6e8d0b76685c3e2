/*
 * Starts every child particle system and legacy emitter, then stops them after ActiveTime seconds.
 * If DestroyAfterwards is set, it also destroys the object after DestroyDelay. Ticking PlayNow
 * triggers one Play on the next frame.
 */
using UnityEngine;

public class EffectHandler : MonoBehaviour 
{
	
	public float ActiveTime = 0.6f;
	
	public bool  PlayNow;
	public bool DestroyAfterwards;
	public float DestroyDelay;
	
	
	
	 void Update()
	{
		if(PlayNow)
		{
			PlayNow = false;
			Play();
		}
	}

	public void Play()
	{
		// Cancelling the pending stop lets a repeated Play get a full ActiveTime window instead of
		// being cut short by the earlier timer.
		CancelInvoke("StopAllSystems");
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		ParticleEmitter[] particleEmitters = GetComponentsInChildren<ParticleEmitter>();
		
		foreach(ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.Play();
		}
		foreach(ParticleEmitter particleEmitter in particleEmitters)
		{
			particleEmitter.Emit();
		}
		
		Invoke("StopAllSystems",ActiveTime);
	}
	private void StopAllSystems(){
		
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		ParticleEmitter[] particleEmitters = GetComponentsInChildren<ParticleEmitter>();
		
		foreach(ParticleSystem particleSystem in particleSystems)
		{
			particleSystem.Stop();
		}
		
		foreach(ParticleEmitter particleEmitter in particleEmitters)
		{
			// This ends only new emission, so particles already emitted are not removed.
			particleEmitter.emit = false;
			
		}
		if(DestroyAfterwards)
		{
			DestroyEffect();
		}
	}
	
	private void DestroyEffect()
	{
		Destroy(this.gameObject,DestroyDelay);
	}
}
