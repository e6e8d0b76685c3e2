using System.Linq;
using System.Reflection;
using Tools;
using UnityEngine;
using Xunit;

/// <summary>Drives the example's scenes as a player would: clicks drawn controls, presses keys, runs frames.</summary>
static class Play
{
	/// <summary>A fresh program start at the menu, with the default keys; saved settings may be set before the first frame.</summary>
	public static void Menu(System.Action savedSettings = null)
	{
		InterSceneOptions.TargetMenu = MenuGUI.Menu.Main;
		InterSceneOptions.SoundLevel = 1f;
		KeyCode[] keys = { KeyCode.A, KeyCode.S, KeyCode.D, KeyCode.F, KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R };
		for (int i = 0; i < keys.Length; i++) PlayerInfo.SetPlayerKey(i, keys[i]);
		Scenes.Register();
		Engine.Start(0);
		if (savedSettings != null) savedSettings();
		Engine.Run(1.5f);
	}

	public static DrawnControl Find(string text) { return Engine.Drawn.FirstOrDefault(c => c.Text == text); }
	public static DrawnControl[] Skinned(string skin) { return Engine.Drawn.Where(c => c.Skin == skin && c.Kind == "Button").ToArray(); }
	public static string[] Texts() { return Engine.Drawn.Select(c => c.Text).ToArray(); }

	public static void Click(string text)
	{
		DrawnControl control = Find(text);
		Assert.True(control != null, "not on screen: " + text);
		Click(control);
	}

	public static void Click(DrawnControl c) { Engine.Click(c.Rect.x + c.Rect.width * 0.5f, c.Rect.y + c.Rect.height * 0.5f); Engine.Frame(); }

	public static void Press(KeyCode key) { Engine.KeyDown(key); Engine.Frame(); Engine.KeyUp(key); Engine.Frame(); }

	public static void ToPlayerSelection(System.Action savedSettings = null)
	{
		Menu(savedSettings);
		Click("PLAY");
		Engine.Run(2.5f);
		Click("GO");
		Engine.Run(2.5f);
	}

	/// <summary>Through the menu into arena 1 with the default keys, up to the end of the countdown.</summary>
	public static Game StartGame(int gameTime = 60)
	{
		ToPlayerSelection(() => PlayerPrefs.SetInt("GameTime", gameTime));
		Click("PLAY!");
		Engine.Run(6f);
		return Object.FindObjectOfType<Game>();
	}

	/// <summary>Puts a copy of the game's power-up prefab where the player stands, as a spawn point would.</summary>
	public static void Take(Game game, string powerup, Player player)
	{
		GameObject prefab = game.PowerupPrefabs.First(p => p.name == powerup);
		Object.Instantiate(prefab, player.Comp_Transform.position, Quaternion.identity);
		Engine.Frame();
		Engine.Frame();
	}

	public static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}
}
