using UnityEngine;
using Tools;

/// <summary>
/// Checks if a new power-up should be created
/// </summary>
public class PowerupSpawn : MonoBehaviour {
	
	/// <summary>
	/// Reference to main game logic
	/// </summary>
	public Game game;

	/// <summary>
	/// The power-up prefabs.
	/// </summary>
	public GameObject[] PowerupPrefabs;
	
	/// <summary>
	/// Existing power-up object
	/// </summary>
	private GameObject powerupObject;

	/// <summary>
	/// The power-up script interface
	/// </summary>
	private IPowerup powerup;

	/// <summary>
	/// The delay between power-ups
	/// </summary>
	public float Delay = 8.0f;


	/// <summary>
	/// Invokes the power-up spawn.
	/// </summary>
	/// <param name="delay">The initial spawn delay.</param>
	public void InvokePowerupSpawn(float delay)
	{
		Invoke("SpawnPowerup", delay);
	}

	/// <summary>
	/// Cancels the power-up spawn.
	/// </summary>
	public void CancelPowerupSpawn()
	{
		CancelInvoke("SpawnPowerup");
	}

	/// <summary>
	/// Clears any existing power-ups.
	/// </summary>
	public void ClearPowerup()
	{
		CancelPowerupSpawn();
		// Cancelling first keeps a pending spawn from creating a new object right after this one
		// is destroyed.
		Destroy(powerupObject);
	}

	/// <summary>
	/// Instantiates a random power-up prefab.
	/// </summary>
	private void SpawnPowerup()
	{
		// Picks uniformly among all prefabs; Random.Range with int arguments excludes the upper
		// bound, so the index stays within the array. An empty array throws here.
		this.powerupObject = Instantiate(PowerupPrefabs[Random.Range(0, PowerupPrefabs.Length)], transform.position, Quaternion.identity) as GameObject;
		this.powerup = powerupObject.GetComponent(typeof(IPowerup)) as IPowerup;

		// The handler schedules the next spawn, so only one power-up exists at a time and the next
		// appears Delay seconds after it is taken.
		this.powerup.SetDestroyHandler(OnPowerupTaken);
	}


	/// <summary>
	/// Called when some player takes the power-up.
	/// </summary>
	private void OnPowerupTaken()
	{
		InvokePowerupSpawn(Delay);
	}
}
