using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the game as the player does, in a fresh engine world with its own save folder, as a new
/// process would.
/// </summary>
public static class GameRun
{
	public static string NewSaveFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return folder;
	}

	public static void Fresh()
	{
		EngineHost.Reset();
		EngineHost.Echo = false;
		EngineHost.SetSeed(1);
		QnGlobals.CurrentScene = QnGlobals.NextScene = QnGlobals.LastScene = string.Empty;
		typeof(QnPurchasing).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// Boots the splash scene and waits until the Play button has faded in.
	/// </summary>
	public static void Start(string save)
	{
		Fresh();
		Program.Boot(Program.FindData(), save);
		EngineHost.RunSeconds(10f);
	}

	/// <summary>
	/// Boots and presses Play: a new game lands on its first chapter's map, which opens the
	/// chapter's opening dialog; a save continues.
	/// </summary>
	public static QnHudController Play(string save)
	{
		Start(save);
		Click("play_button");
		EngineHost.RunSeconds(10f);
		return QnHudController.Instance;
	}

	/// <summary>
	/// Past a new game's opening, as its taps get there: the opening dialog ends; back on the first
	/// chapter's map, taps on the backdrop close the unlock dialog, then fold the objectives that
	/// the story's next action unfolds.
	/// </summary>
	public static QnHudController SkipOpening()
	{
		QnGame.Instance.CurrentSceneScript.SendMessage("OnDialogEnd");
		EngineHost.RunSeconds(10f);
		for (int i = 0; i < 2; i++)
		{
			Click("black_back");
			EngineHost.RunSeconds(2f);
		}
		return QnHudController.Instance;
	}

	public static void Click(string name)
	{
		GameObject target = GameObject.Find(name);
		Xunit.Assert.True(target != null, "no active object named " + name);
		EngineHost.Click(target);
	}
}
