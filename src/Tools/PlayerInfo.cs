using UnityEngine;

namespace Tools
{
	/// <summary>
	/// Holds one player's ID, name and key, plus static tables shared by all players, indexed by ID
	/// from 0 to 7.
	/// </summary>
	public class PlayerInfo
	{
		/// <summary>
		/// Total player count
		/// </summary>
		public static int MaxAllowedPlayers = 8;
		
		/// <summary>
		/// Number of players in scene
		/// </summary>
		private static int numberOfPlayers = 0;


		/// <summary>
		/// The players' names.
		/// </summary>
		static string[] playerNames = new string[MaxAllowedPlayers];


		/// <summary>
		/// The players' key codes.
		/// </summary>
		private static KeyCode[] playerKeys = new KeyCode[MaxAllowedPlayers];


		/// <summary>
		/// The players' key codes in string.
		/// </summary>
		private static string[] playerKeysStrings = new string[MaxAllowedPlayers];
		


		/// <summary>
		/// Initializes a new instance of the <see cref="Tools.PlayerInfo"/> class.
		/// Setts the o player id, name and key.
		/// </summary>
		public PlayerInfo()
		{
			// ID must be set first; name and key are looked up by it. Building a ninth player
			// without a destroy in between gives ID 8 and an index exception.
			this.ID  	 = GetNewID();
			this.Name 	 = playerNames[ID];
			this.MoveKey = playerKeys[ID];
		}



		/// <summary>
		/// Initializes the <see cref="Tools.PlayerInfo"/> class and setts the player's names and keys.
		/// </summary>
		static PlayerInfo()
		{
			playerKeys[0]		= KeyCode.A;
			playerKeys[1]		= KeyCode.S;
			playerKeys[2]		= KeyCode.D;
			playerKeys[3]		= KeyCode.F;
			playerKeys[4]		= KeyCode.Q;
			playerKeys[5]		= KeyCode.W;
			playerKeys[6]		= KeyCode.E;
			playerKeys[7]		= KeyCode.R;

			// The display strings are built once here, and again by SetPlayerKey.
			for (int i = 0; i < MaxAllowedPlayers; i++)
			{
     			SetPlayerKeyString(i, playerKeys[i]);
			}

			playerNames[0]		= "P1";
			playerNames[1]		= "P2";
			playerNames[2]		= "P3";
			playerNames[3]		= "P4";
			playerNames[4]		= "P5";
			playerNames[5]		= "P6";
			playerNames[6]		= "P7";
			playerNames[7]		= "P8";
		}

		
		/// <summary>
		/// Gets the the player's ID.
		/// </summary>
		/// <value>The player's ID.</value>
		public int ID
		{ get; set; }

		/// <summary>
		/// Gets the player's name.
		/// </summary>
		/// <value>The player's name.</value>
		public string Name
		{ get; set; }

		/// <summary>
		/// Gets the player's movement key.
		/// </summary>
		/// <value>The player's movement key.</value>
		public KeyCode MoveKey
		{ get; set; }

		/// <summary>
		/// Decreases number of players in scene by one
		/// </summary>
		public void OnPlayerDestroy()
		{
			// Releases a slot so the next player built reuses a lower ID; it does not free a
			// specific ID, so destroying out of order can produce duplicate IDs.
			numberOfPlayers--;
		}

		/// <summary>
		/// Sets the player's movement key.
		/// </summary>
		/// <param name="playerID">The player ID.</param>
		/// <param name="keyCode">The player's key to set.</param>
		public static void SetPlayerKey(int playerID, KeyCode keyCode)
		{
			// Key and display string are updated together, so they never disagree for one player.
			playerKeys[playerID] = keyCode;
			SetPlayerKeyString(playerID, keyCode);
		}

		/// <summary>
		/// Gets the player's movement key.
		/// </summary>
		/// <returns>The player key.</returns>
		/// <param name="playerID">The player ID.</param>
		public static KeyCode GetPlayerKey(int playerID)
		{
			return playerKeys[playerID];
		}

		/// <summary>
		/// Gets the player's movement key string.
		/// </summary>
		/// <returns>The player key string.</returns>
		/// <param name="playerID">The player ID.</param>
		public static string GetPlayerKeyString(int playerID)
		{
			return playerKeysStrings[playerID];
		}
		
		/// <summary>
		/// Sets the player's movement key in string.
		/// </summary>
		/// <param name="playerID">The player ID.</param>
		/// <param name="keyCode">The player's key to set.</param>
		private static void SetPlayerKeyString(int playerID, KeyCode keyCode)
		{
			playerKeysStrings[playerID] = KeyCodeToString(keyCode);
		}

		/// <summary>
		/// Parses the key code to string.
		/// </summary>
		/// <returns>The key code string.</returns>
		/// <param name="keyCode">The key code to parse.</param>
		public static string KeyCodeToString(KeyCode keyCode)
		{
			switch (keyCode)
			{
				case KeyCode.Alpha0: 		return "0";
				case KeyCode.Alpha1: 		return "1";
				case KeyCode.Alpha2: 		return "2";
				case KeyCode.Alpha3: 		return "3";
				case KeyCode.Alpha4: 		return "4";
				case KeyCode.Alpha5: 		return "5";
				case KeyCode.Alpha6: 		return "6";
				case KeyCode.Alpha7: 		return "7";
				case KeyCode.Alpha8: 		return "8";
				case KeyCode.Alpha9: 		return "9";
				case KeyCode.LeftControl: 	return "LCtrl";
				case KeyCode.RightControl:	return "RCtrl";
				case KeyCode.RightShift:	return "RShift";
				case KeyCode.Backspace:		return "Bckspc";
				case KeyCode.BackQuote:		return "`";
				case KeyCode.CapsLock: 		return "CpsLck";
				case KeyCode.Backslash: 	return "\\";
				case KeyCode.Comma: 		return ",";
				case KeyCode.Period: 		return ".";
				case KeyCode.Slash: 		return "/";
				case KeyCode.Quote: 		return "'";
				case KeyCode.Semicolon: 	return ";";
				case KeyCode.RightBracket: 	return "]";
				case KeyCode.LeftBracket: 	return "[";
				case KeyCode.Equals: 		return "=";
				case KeyCode.Minus: 		return "-";
				case KeyCode.KeypadDivide: 	return "KP /";
				case KeyCode.KeypadMultiply:return "KP *";
				case KeyCode.KeypadMinus: 	return "KP -";
				case KeyCode.KeypadPlus: 	return "KP +";
				case KeyCode.KeypadPeriod: 	return "KP .";
				case KeyCode.Keypad0: 		return "KP 0";
				case KeyCode.Keypad1: 		return "KP 1";
				case KeyCode.Keypad2: 		return "KP 2";
				case KeyCode.Keypad3: 		return "KP 3";
				case KeyCode.Keypad4: 		return "KP 4";
				case KeyCode.Keypad5: 		return "KP 5";
				case KeyCode.Keypad6:		return "KP 6";
				case KeyCode.Keypad7: 		return "KP 7";
				case KeyCode.Keypad8: 		return "KP 8";
				case KeyCode.Keypad9: 		return "KP 9";
				case KeyCode.LeftArrow: 	return "Left";
				case KeyCode.RightArrow: 	return "Right";
				case KeyCode.UpArrow:		return "Up";
				case KeyCode.DownArrow: 	return "Down";
				// Unassigned keys appear in red through rich-text markup, so the label is meant
				// for a rich-text GUI.
				case KeyCode.None:			return "<color=red>None</color>";
				// Other keys use the enum name.
				default:					return keyCode.ToString();
			}
		}

		/// <summary>
		/// Sets a new player ID.
		/// </summary>
		/// <returns>A new player ID.</returns>
		private int GetNewID()
		{
			// Post-increment returns the old count: with count 0, the ID is 0 and the count
			// becomes 1.
			return numberOfPlayers++;
		}

		/// <summary>
		/// Gets the number of players.
		/// </summary>
		/// <returns>The number of players in the scene.</returns>
		public static int GetNumberOfPlayers()
		{
			return numberOfPlayers;
		}
	}
}
