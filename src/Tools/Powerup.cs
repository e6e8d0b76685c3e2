namespace Tools
{
	/// <summary>
	/// Power-up effects a player can hold; Player keeps at most one of each.
	/// </summary>
	public enum Powerup
	{
		GhostPlayer, Darkness, SpawnProtection, QuadDamage, DoubleHitForce, FastForceLoad, SlowDown
	}
}
