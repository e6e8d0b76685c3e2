using UnityEngine;
using Tools;

/// <summary>
/// Power-up script, for slapping other players away, unless they are spawn protected.
/// </summary>
public class Slap : MonoBehaviour, IPowerup {
	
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
			int playerID = collider.GetComponent<Player>().PlayerInfo.ID;
			
			foreach (GameObject playerObj in players)
			{
				Player player = playerObj.GetComponent<Player>();
				
				// Spawn-protected players and the taker are skipped.
				if (player.PlayerInfo.ID != playerID && !player.IsSpawnProtected)
				{
					// The player is unjointed before the force is applied, so the push is not held
					// back by the joint.
					player.UnJoint();
					// The push is 70% of the taker's current vertical hit force, so it includes
					// any hit force power-up the taker holds.
					playerObj.rigidbody.AddForce(Vector3.up * collider.GetComponent<Player>().GetAttributeValue(AttributeType.HitForceY) * 0.7f);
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
