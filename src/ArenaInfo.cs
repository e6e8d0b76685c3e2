/*
 * Stores an arena's player limit and name, set as component fields.
 */
using UnityEngine;

public class ArenaInfo : MonoBehaviour {

	public int MaxNumberOfPlayers;
	public string Name;
}
