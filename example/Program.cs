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
			string command = words[0];
			KeyCode key = KeyCode.None;
			float x = 0f, y = 0f;
			bool read;
			switch (command)
			{
				case "down": case "up": read = words.Length >= 2 && Enum.TryParse(words[1], true, out key) && Enum.IsDefined(typeof(KeyCode), key); break;
				case "click": read = words.Length >= 3 && Number(words[1], out x) && Number(words[2], out y); break;
				case "wait": read = words.Length >= 2 && Number(words[1], out x); break;
				default: Console.WriteLine("unknown command: " + command); continue;
			}
			if (!read)
			{
				Console.WriteLine("cannot read, skipped: " + line.Trim());
				continue;
			}
			switch (command)
			{
				case "down": Engine.KeyDown(key); Engine.Frame(); break;
				case "up": Engine.KeyUp(key); Engine.Frame(); break;
				case "click": Engine.Click(x, y); Engine.Frame(); break;
				default: Engine.Run(x); break;
			}
			foreach (DrawnControl control in Engine.Drawn)
				if (control.Kind != "Texture" || control.Color.a > 0f)
					Console.WriteLine("  " + control.ToString().Replace("\n", "\\n"));
		}
	}

	static bool Number(string text, out float value) { return float.TryParse(text, out value); }
}
