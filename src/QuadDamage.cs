using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for hitting enemies with four times the power, for a specified period of time
/// </summary>
public class QuadDamage : MonoBehaviour, IPowerup {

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
			// For 6 seconds hit force is scaled by 4 on each axis and the divider by 0.25, so hits
			// are stronger and charge four times faster.
			collider.transform.GetComponent<Player>().AddPowerup(Powerup.QuadDamage,
				6.0f,
				new Modifier(AttributeType.HitForceY, 4.0f, false),
				new Modifier(AttributeType.HitForceXZ, 4.0f, false),
				new Modifier(AttributeType.HitForceDivider, 0.25f, false));

			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
