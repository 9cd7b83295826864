using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The cheats menu in the HUD: its chapter buttons, its buttons for the case map's actions, and the
// reset of the progress.
public class CheatTests
{
	private const string Map = "01_00_castle_map";

	// A new game whose case map holds two objectives, one after the other, as its story.
	private static void NewGameOnMap(string save)
	{
		QnGameplay story = ScriptableObject.CreateInstance<QnGameplay>();
		story.objectives = ScriptableObject.CreateInstance<ObjectivesData>();
		foreach (string name in new[] { "chief", "butler" })
		{
			story.actions.Add(new QnGameAction(QnGameAction.QnGameActionType.OBJECTIVE, name) { id = name });
			story.objectives.objectives.Add(new Objective(name, 1, 0, 0, Objective.ObjectiveType.DIALOGUE, 0));
		}
		GameRun.PlayWithStory(save, story);
	}

	private static GameObject CheatButton(string id)
	{
		return Object.FindObjectsOfType<QnCheatGameplay>().Single(b => b.id == id).gameObject;
	}

	private static string[] Objectives()
	{
		return QnGlobals.Instance.GetObjectives().Select(o => o.name).ToArray();
	}

	[Fact]
	public void TheCheatsListTheMapsActionsAndAnActionsButtonMakesItCurrent()
	{
		NewGameOnMap(GameRun.NewSaveFolder());
		Assert.Equal("chief", QnGlobals.Instance.pendingActions[Map].id);

		GameRun.Click("cheats_button");
		Assert.True(QnCheats.Instance.IsVisible());
		Assert.Equal(new[] { "chief", "butler" }, QnCheats.Instance.gameplay_holder.GetComponentsInChildren<QnCheatGameplay>().Select(b => b.id));
		GameRun.Click("cheats_button");
		Assert.False(QnCheats.Instance.IsVisible());

		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("butler"));
		Assert.False(QnCheats.Instance.IsVisible());
		Assert.Equal("butler", QnGlobals.Instance.pendingActions[Map].id);
		Assert.Equal(new[] { "chief", "butler" }, Objectives());
	}

	[Fact]
	public void AChapterButtonOpensItsMapAndRaisesTheLastChapterOnly()
	{
		NewGameOnMap(GameRun.NewSaveFolder());
		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("05"));
		EngineHost.RunSeconds(10f);

		Assert.Equal(QnGlobals.Instance.GetCaseMapLevel("05"), SceneManager.GetActiveScene().name);
		Assert.Equal(5, QnGlobals.Instance.CurrentChapter);
		Assert.Equal(5, QnGlobals.Instance.LastChapter);
		Assert.Empty(Objectives());

		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("03"));
		EngineHost.RunSeconds(10f);
		Assert.Equal(QnGlobals.Instance.GetCaseMapLevel("03"), SceneManager.GetActiveScene().name);
		Assert.Equal(3, QnGlobals.Instance.CurrentChapter);
		Assert.Equal(5, QnGlobals.Instance.LastChapter);
	}

	[Fact]
	public void ResetProgressThenPlayStartsANewGameAtChapterOne()
	{
		string save = GameRun.NewSaveFolder();
		NewGameOnMap(save);
		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("03"));
		EngineHost.RunSeconds(10f);
		Assert.NotEmpty(Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories));

		GameRun.Click("cheats_button");
		GameRun.Click("reset_progress_button");
		Assert.Empty(Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories));
		EngineHost.RunSeconds(10f);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);

		Assert.Equal(Map, SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
		Assert.Equal(1, QnGlobals.Instance.LastChapter);
		Assert.Equal("chief", QnGlobals.Instance.pendingActions[Map].id);
		Assert.Equal(new[] { "chief" }, Objectives());
		EngineHost.SendApplicationQuit();
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}
}
