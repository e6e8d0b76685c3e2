using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for hitting enemies with extra force, for a specified period of time
/// </summary>
public class DoubleHitForce : MonoBehaviour, IPowerup {
	
	/// <summary>
	/// Invoked when a player takes the power-up
	/// </summary>
	private Notifier DestroyNotifier;
	


	/// <summary>
	/// Adds the notifier function to the list, so it is executed when a power-up is taken.
	/// </summary>
	/// <param name="handler">Handler.</param>
	public void SetDestroyHandler(Notifier handler)
	{
		DestroyNotifier += handler;
	}
	


	/// <summary>
	/// Triggered when a collider hits a power-up
	/// </summary>
	/// <param name="collider">Collider of the player who took the power-up</param>
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			// Both hit force components are multiplied by 2 for 10 seconds; the modifiers are
			// non-flat, so they scale after any flat bonuses.
			collider.transform.GetComponent<Player>().AddPowerup(Powerup.DoubleHitForce,
				10.0f,
				new Modifier(AttributeType.HitForceY, 2.0f, false),
				new Modifier(AttributeType.HitForceXZ, 2.0f, false));

			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
