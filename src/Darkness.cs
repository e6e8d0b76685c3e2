using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for hiding all other players hemselves after specified a period of time.
/// </summary>
public class Darkness : MonoBehaviour, IPowerup {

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
			GameObject[] players = FindObjectOfType<Game>().PlayerObjects;
			// Players are compared by ID rather than by object, so every player except the taker
			// is darkened for 5 seconds.
			int playerID = collider.GetComponent<Player>().PlayerInfo.ID;
			
			foreach (GameObject playerObj in players)
			{
				Player player = playerObj.GetComponent<Player>();
				
				if (player.PlayerInfo.ID != playerID)
				{
					player.AddPowerup(Powerup.Darkness, 5.0f);
				}
			}

			// Firing once and clearing keeps the spawner from being asked for more than one
			// follow-up spawn.
			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
