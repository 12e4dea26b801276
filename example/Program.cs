// Starts Pusteblume on the stand-in and reads the player's commands from standard input, one a line.
using System;
using System.Globalization;
using StandIn;
using UnityEngine;

namespace Pusteblume.Example
{
	public static class Program
	{
		public static int Main()
		{
			Host.Reset(Environment.TickCount);
			// The prefs file comes from PUSTEBLUME_PREFS when that variable is set, otherwise from
			// playerprefs.txt relative to the working directory.
			Host.UsePrefsFile(Environment.GetEnvironmentVariable("PUSTEBLUME_PREFS") ?? "playerprefs.txt");
			Player.StartGame();
			string line;
			// Reading stops at the end of input or when Run returns false for quit, and Host.Quit
			// follows either way.
			while ((line = Console.ReadLine()) != null && Run(line))
			{
			}
			Host.Quit();
			return 0;
		}

		static bool Run(string line)
		{
			int hash = line.IndexOf('#');
			// Anything after # is dropped, and at most three words are kept, so "type Name hello
			// world" gives the text "hello world".
			string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1] : "";
			string answer = null;
			switch (words[0])
			{
				case "wait":
					// Invariant culture makes "wait 0.5" parse the same under every system locale.
					if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) Host.Run(seconds);
					else answer = "wait takes seconds, such as wait 3";
					break;
				case "click": answer = Player.Click(arg); break;
				case "type": answer = Player.Type(arg, words.Length > 2 ? words[2] : ""); break;
				case "hold": Player.Hold(true); break;
				case "release": Player.Hold(false); break;
				// Any word but right, or none at all, swipes left.
				case "swipe": Player.Swipe(arg == "right"); break;
				case "key":
					// The name must match a KeyCode member with its case, as in "key Space".
					if (Enum.TryParse(arg, out KeyCode key)) Player.Key(key);
					else answer = "unknown key: " + arg;
					break;
				case "focus": Player.Focus(arg != "off"); break;
				case "show": Player.Show().ForEach(Console.WriteLine); break;
				case "quit": return false;
				default: answer = "unknown command: " + words[0]; break;
			}
			if (answer != null)
			{
				Console.WriteLine("> " + answer);
			}
			return true;
		}
	}
}
