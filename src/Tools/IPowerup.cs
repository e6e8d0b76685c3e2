namespace Tools
{
	/// <summary>
	/// Called when a player takes a power-up.
	/// </summary>
	public delegate void Notifier();

	/// <summary>
	/// Power-up object script, as PowerupSpawn finds it on a spawned power-up.
	/// </summary>
	public interface IPowerup
	{
		/// <summary>
		/// Adds the notifier function, so it is executed when the power-up is taken.
		/// </summary>
		/// <param name="handler">Handler.</param>
		void SetDestroyHandler(Notifier handler);
	}
}
