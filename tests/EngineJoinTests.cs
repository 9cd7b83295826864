using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// How the game's own classes are joined through the engine: pointer events to scene scripts, input
// blocking, and the order of a scene's start.
public class EngineJoinTests
{
	[Fact]
	public void PressAndReleaseReachTheSceneScriptByTheElementsName()
	{
		GameRun.Start(GameRun.NewSaveFolder());

		// play_button -> SceneSplashScreen.OnPlayButtonPointerUp, which starts a new game.
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();
		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);

		// case_03 -> SceneMainMenu.OnCasePointerUp(3), which opens the popup for location 3.
		QnGlobals.Instance.LastChapter = 3;
		QnGame.Instance.SwitchScene("00_01_main_menu");
		EngineHost.RunSeconds(10f);
		SceneMainMenu menu = (SceneMainMenu)QnGame.Instance.CurrentSceneScript;
		GameRun.Click("case_03");
		Assert.Equal("Location 3", menu.locationNumber._textMeshPro.text);
	}

	[Fact]
	public void DisabledInputComesBackOnlyAfterTheLastRequestRunsOut()
	{
		GameRun.Fresh();
		QnGame game = QnGame.Instance;

		game.DisableInputFor(1f);
		game.DisableInputFor(2f);
		EngineHost.RunSeconds(1.5f);
		Assert.True(game.disabledInput);

		EngineHost.RunSeconds(1f);
		Assert.False(game.disabledInput);
	}

	private class SceneProbe : TSceneCode
	{
		public readonly List<string> calls = new List<string>();
		protected override void OnInit() { calls.Add("OnInit"); }
		protected override void OnOpen() { calls.Add("OnOpen"); }
	}

	[Fact]
	public void ASceneLoadRunsAwakeThenSceneLoadedThenOnInitBeforeOnOpen()
	{
		GameRun.Start(GameRun.NewSaveFolder());
		EngineHost.SceneBuilder = name =>
		{
			GameObject root = new GameObject(name, typeof(QnElement));
			new GameObject("clue", typeof(QnElement)).transform.SetParent(root.transform);
			root.AddComponent<SceneProbe>();
			return true;
		};
		List<string> seen = new List<string>();
		SceneManager.sceneLoaded += (scene, mode) =>
		{
			SceneProbe probe = TSceneCode.Instance as SceneProbe;
			seen.Add("sceneLoaded: awake " + (probe != null && probe.elements.Count == 2) + ", " + (probe != null ? probe.calls.Count : -1) + " hooks");
		};

		SceneManager.LoadScene("00_09_probe");
		EngineHost.RunFrames(3);

		SceneProbe loaded = (SceneProbe)TSceneCode.Instance;
		Assert.Equal(new[] { "sceneLoaded: awake True, 0 hooks" }, seen);
		Assert.Equal(new[] { "OnInit", "OnOpen" }, loaded.calls);
	}
}
