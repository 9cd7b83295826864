// The start: a console program that does the Unity player's part and no more. It points the engine
// stand-in at data/ and at the save folder, loads the first scene (00_00_splash_screen), runs frames
// and reads commands from standard input, one a line:
//   wait SECONDS       run the game for that many seconds of game time
//   click OBJECT_NAME  press and release the mouse on the active object of that name
//   drag OBJECT_NAME TO     press the object, drag it onto the active object TO (or the world point X Y), release
//   show OBJECT_NAME   print what the screen would show of the object: its texts, its sounds, and its children
//   network on|off     let the stand-in's network answer, or not
//   quit               send OnApplicationQuit and exit (so does the end of input)
// An OBJECT_NAME may end in #N for the Nth active object of that name (click buy_btn#2).
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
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
			else if (words[0] == "network" && words.Length == 2)
			{
				EngineHost.SetInternetReachability(words[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
			}
			else if ((words[0] == "click" || words[0] == "show" || words[0] == "drag") && words.Length == 2)
			{
				string[] parts = words[1].Split(' ');
				GameObject target = FindActive(parts[0]);
				if (target == null)
				{
					Console.WriteLine("[player] no active object named " + parts[0]);
					continue;
				}
				if (words[0] == "show")
				{
					Show(target.transform, "");
					continue;
				}
				Console.WriteLine("[player] " + line.Trim());
				if (words[0] == "click")
				{
					EngineHost.Click(target);
					continue;
				}
				GameObject onto = parts.Length == 2 ? FindActive(parts[1]) : null;
				float x, y;
				if (onto != null)
				{
					EngineHost.Drag(target, onto.transform.position, 10);
				}
				else if (parts.Length == 3 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					&& float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					EngineHost.Drag(target, new Vector3(x, y, 0f), 10);
				}
				else
				{
					Console.WriteLine(parts.Length == 2 ? "[player] no active object named " + parts[1] : "[player] drag to what? drag OBJECT_NAME TO_OBJECT or drag OBJECT_NAME X Y");
				}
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

	// The active object of that name, or with "#N" the Nth of them.
	private static GameObject FindActive(string name)
	{
		int n = 1;
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
		{
			name = name.Substring(0, hash);
		}
		return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(go => go.name == name).Skip(n - 1).FirstOrDefault();
	}

	// One line for the object: its name, its place, how faint it is, its text; a line for each audio
	// source: its clip, whether it plays, its volume, whether it loops; then its children,
	// or "hidden" where it is switched off.
	private static void Show(Transform t, string indent)
	{
		string line = indent + t.name;
		if (!t.gameObject.activeSelf)
		{
			Console.WriteLine(line + " (hidden)");
			return;
		}
		line += string.Format(CultureInfo.InvariantCulture, " at ({0:0.##}, {1:0.##})", t.position.x, t.position.y);
		SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
		Graphic graphic = t.GetComponent<Graphic>();
		float alpha = sprite != null ? sprite.color.a : graphic != null ? graphic.color.a : 1f;
		if (alpha < 1f)
		{
			line += string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", alpha);
		}
		if (t.localScale.x != 1f) line += string.Format(CultureInfo.InvariantCulture, " scale {0:0.##}", t.localScale.x);
		foreach (TMP_Text text in t.GetComponents<TMP_Text>())
		{
			if (!string.IsNullOrEmpty(text.text)) line += " \"" + text.text + "\"";
		}
		foreach (AudioSource audio in t.GetComponents<AudioSource>())
		{
			line += string.Format(CultureInfo.InvariantCulture, "\n{0}  audio \"{1}\" {2} volume {3:0.##}{4}", indent, audio.clip != null ? audio.clip.name : "", audio.isPlaying ? "playing" : "stopped", audio.volume, audio.loop ? " looping" : "");
		}
		Console.WriteLine(line);
		for (int i = 0; i < t.childCount; i++)
		{
			Show(t.GetChild(i), indent + "  ");
		}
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
		EngineHost.PrefabBuilder = SceneBuilder.Prefab;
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
