using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for becoming immune to the falling grinder effects
/// </summary>
public class BecomeGhost : MonoBehaviour, IPowerup {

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
			// The ghost effect lasts 10 seconds on the player who touched the power-up.
			collider.GetComponent<Player>().AddPowerup(Powerup.GhostPlayer,
				                                       10.0f);

			// The notifier is cleared after one call, so a second trigger in the same frame cannot
			// schedule a second spawn.
			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
