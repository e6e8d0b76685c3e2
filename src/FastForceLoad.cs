using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for loading hit force divider faster, for a specified period of time.
/// </summary>
public class FastForceLoad : MonoBehaviour, IPowerup {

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
	/// Triggered when a collider hits a powerup
	/// </summary>
	/// <param name="collider">Collider of the player who took the power-up</param>
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player")
		{
			// A multiplier of 0.5 halves the hit force divider for 10 seconds, so charging takes
			// half as long.
			collider.transform.GetComponent<Player>().AddPowerup(Powerup.FastForceLoad,
				10.0f,
				new Modifier(AttributeType.HitForceDivider, 0.5f, false));

			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
