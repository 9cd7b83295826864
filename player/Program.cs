// The start: a console program that does the Unity player's part and no more. It points the engine
// stand-in at data/ and at the save folder, loads the first scene (00_00_splash_screen), runs frames
// and reads commands from standard input, one a line:
//   wait SECONDS       run the game for that many seconds of game time
//   click OBJECT_NAME  press and release the mouse on the active object of that name
//   quit               send OnApplicationQuit and exit (so does the end of input)
using System;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		string save = Environment.GetEnvironmentVariable("PLAYER_SAVE");
		string data = null;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--save") save = args[i + 1];
			if (args[i] == "--data") data = args[i + 1];
		}
		if (string.IsNullOrEmpty(save))
		{
			Console.Error.WriteLine("usage: Player --save <folder> [--data <folder>]  (or PLAYER_SAVE=<folder>)");
			return 2;
		}
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[player] scene " + scene.name + " loaded");
		Boot(data ?? FindData(), save);
		EngineHost.RunFrames(1);

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			if (words[0] == "wait" && words.Length == 2)
			{
				EngineHost.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
			}
			else if (words[0] == "click" && words.Length == 2)
			{
				GameObject target = GameObject.Find(words[1]);
				if (target == null)
				{
					Console.WriteLine("[player] no active object named " + words[1]);
					continue;
				}
				Console.WriteLine("[player] click " + words[1]);
				EngineHost.Click(target);
			}
			else if (words[0] == "quit")
			{
				break;
			}
			else if (words[0].Length > 0)
			{
				Console.WriteLine("[player] unknown command: " + line);
			}
		}
		Console.WriteLine("[player] quit");
		EngineHost.SendApplicationQuit();
		return 0;
	}

	/// <summary>
	/// Points the engine at data/ and the save folder and loads the first scene.
	/// </summary>
	public static void Boot(string data, string save)
	{
		save = Path.GetFullPath(save);
		// The Windows build saves under the user's Documents folder; here that is the save folder.
		Directory.CreateDirectory(Path.Combine(save, "Documents"));
		Environment.SetEnvironmentVariable("HOME", save);

		EngineHost.SetPaths(Path.GetFullPath(data), save);
		EngineHost.SceneBuilder = SceneBuilder.Build;
		EngineHost.StartScene("00_00_splash_screen");
	}

	// data/ beside the project: looked for from the working folder and from the program's folder up.
	public static string FindData()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "data", "Resources")))
				{
					return Path.Combine(dir.FullName, "data");
				}
			}
		}
		return "data";
	}
}
