using UnityEngine;

namespace Tools
{
	/// <summary>
	/// Static class to save game settings and pass them between scenes
	/// </summary>
	public static class InterSceneOptions
	{
		/// <summary>
		/// The standard materials of all the players.
		/// </summary>
		private static Material[] playerStandardMaterials;

		/// <summary>
		/// The transparent materials of all the players.
		/// </summary>
		private static Material[] playerTransparentMaterials;

		/// <summary>
		/// The direction indicator standard materials of all the players.
		/// </summary>
		private static Material[] directionIndicatorMaterials;

		/// <summary>
		/// The direction indicator transparent materials of all the players.
		/// </summary>
		private static Material[] directionIndicatorTransparentMaterials;



		/// <summary>
		/// Initializes the <see cref="Tools.InterSceneOptions"/> class.
		/// </summary>
		static InterSceneOptions()
		{
			// Default settings until a menu changes them; static values live on across scene
			// loads.
			TargetMenu = MenuGUI.Menu.Main;
			SoundLevel = 1.0f;
			GameTime = 70.0f;
			PowerUpSpawnRate = 10.0f;
			PlayerRespawnTime = 3.0f;
			NumberOfPlayers = 4;
		}



		/// <summary>
		/// Gets or sets the target menu. 
		/// </summary>
		/// <value>The target menu.</value>
		public static MenuGUI.Menu TargetMenu
		{  get; set; }

		/// <summary>
		/// Gets or sets the number of players.
		/// </summary>
		/// <value>The number of players.</value>
		public static int NumberOfPlayers
		{ get; set; }

		/// <summary>
		/// Gets or sets the game time in seconds.
		/// </summary>
		/// <value>The game time.</value>
		public static float GameTime
		{ get; set; }

		/// <summary>
		/// Gets or sets the player respawn time in seconds.
		/// </summary>
		/// <value>The player respawn time.</value>
		public static float PlayerRespawnTime
		{ get; set; }

		/// <summary>
		/// Gets or sets the power up respawn time in seconds.
		/// </summary>
		/// <value>The power up spawn rate.</value>
		public static float PowerUpSpawnRate
		{ get; set; }

		/// <summary>
		/// Gets or sets the sound level, value from 0 to 1.
		/// </summary>
		/// <value>The sound level.</value>
		public static float SoundLevel
		{ get; set; }

		/// <summary>
		/// Sets the advanced options.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		/// <param name="respawnTime">The players respawn time.</param>
		public static void SetAdvancedOptions(float gameTime, float respawnTime)
		{
			GameTime = gameTime;
			PlayerRespawnTime = respawnTime;
		}

		/// <summary>
		/// Sets the number of players.
		/// </summary>
		/// <param name="numOfPlayers">Number of players.</param>
		public static void SetNumberOfPlayers(int numOfPlayers)
		{
			NumberOfPlayers = numOfPlayers;
		}

		/// <summary>
		/// Sets the player's materials
		/// </summary>
		/// <param name="player">The player object</param>
		public static void SetPlayerMaterials(Player player)
		{
			// Nothing is changed until PassPlayerMaterials has run; before that, players keep
			// their own materials.
			if (playerStandardMaterials != null)
			{
				// Every array is indexed by player ID, so each must have at least as many entries
				// as the highest ID plus one.
				player.Comp_MeshRenderer.sharedMaterial	  	   = playerStandardMaterials[player.PlayerInfo.ID];
				player.Comp_DI_MeshRenderer.sharedMaterial 	   = directionIndicatorMaterials[player.PlayerInfo.ID];
				// Slot 0 holds the standard material and slot 1 the transparent one, for both body
				// and direction indicator.
				player.PlayerMaterials[0]					   = player.Comp_MeshRenderer.sharedMaterial;
				player.PlayerMaterials[1]					   = playerTransparentMaterials[player.PlayerInfo.ID];
				player.DirectionIndicatorMaterials[0]		   = player.Comp_DI_MeshRenderer.sharedMaterial;
				player.DirectionIndicatorMaterials[1]		   = directionIndicatorTransparentMaterials[player.PlayerInfo.ID];
			}
		}

		/// <summary>
		/// Passes the player materials.
		/// </summary>
		/// <param name="_playerStandardMaterials">The standard player materials</param>
		/// <param name="_playerTransparentMaterials">The transparent player materials.</param>
		/// <param name="_directionIndicatorMaterials">The direction indicator standard materials.</param>
		/// <param name="_directionIndicatorTransparentMaterials">The direction indicator transparent materials.</param>
		public static void PassPlayerMaterials(Material[] _playerStandardMaterials, Material[] _playerTransparentMaterials,
							     			   Material[] _directionIndicatorMaterials, Material[] _directionIndicatorTransparentMaterials)
		{
			// Arrays are stored by reference; later changes by the caller show up here.
			playerStandardMaterials						   = _playerStandardMaterials;
			playerTransparentMaterials					   = _playerTransparentMaterials;
			directionIndicatorMaterials					   = _directionIndicatorMaterials;
			directionIndicatorTransparentMaterials  	   = _directionIndicatorTransparentMaterials;
		}
	}
}
