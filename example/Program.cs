using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: loads the menu scene and plays from commands on standard input
/// (down KEY, up KEY, click X Y, wait SECONDS), printing what is on screen after each.
/// </summary>
class Program
{
	static void Main()
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		Engine.Start(0);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "down": Engine.KeyDown(Key(words[1])); Engine.Frame(); break;
				case "up": Engine.KeyUp(Key(words[1])); Engine.Frame(); break;
				case "click": Engine.Click(float.Parse(words[1]), float.Parse(words[2])); Engine.Frame(); break;
				case "wait": Engine.Run(float.Parse(words[1])); break;
				default: Console.WriteLine("unknown command: " + words[0]); continue;
			}
			foreach (DrawnControl control in Engine.Drawn)
				if (control.Kind != "Texture" || control.Color.a > 0f)
					Console.WriteLine("  " + control.ToString().Replace("\n", "\\n"));
		}
	}

	static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
}
