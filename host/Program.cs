// The start: does Unity's part for the game's scripts. It registers the scenes and prefabs, loads
// scene 0 and then runs frames and input as the commands on standard input say (see Commands).
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		// The save and player prefs live in a folder of the start's own: the first argument, else
		// $GAME_SAVE_DIR, else save/ in the project folder. An empty folder is a new save.
		EngineHost.PersistentDataPath = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(EngineHost.ProjectPath, "save");
		Scenes.Register();
		EngineHost.LoadScene(0);
		string line;
		while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out))
		{
		}
	}
}
