using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for slowing down all other players, for a specified period of time
/// </summary>
public class SlowDownEnemies : MonoBehaviour, IPowerup {
	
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
			GameObject[] players = FindObjectOfType<Game>().PlayerObjects;
			int playerID = collider.GetComponent<Player>().PlayerInfo.ID;
			
			foreach (GameObject playerObj in players)
			{
				Player player = playerObj.GetComponent<Player>();
				
				if (player.PlayerInfo.ID != playerID)
				{
					// A flat -0.28 is added to move force for 5 seconds; flat modifiers apply
					// before multipliers, so it stacks under other slowdowns.
					player.AddPowerup(Powerup.SlowDown,
						5.0f,
						new Modifier(AttributeType.MoveForce, -0.28f, true));
				}
			}

			if (DestroyNotifier != null)
			{
				DestroyNotifier();
				DestroyNotifier = null;
			}

			Destroy(gameObject);
		}
	}
}
