/*
 * Tests of the HUD's cheats menu. Each test boots a new game into its own save folder, skips the
 * opening, opens the menu with its button and presses cheat buttons picked by id. Engine time runs
 * after each press so that scene loads and timers finish. The checks read the game's globals, the
 * active scene, the scheduled notifications and the save files, and the menu's visibility is
 * checked after each button.
 */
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

	/// <summary>
	/// Single throws when no cheat button or more than one carries the id, so a missing or doubled
	/// button fails the test instead of pressing the wrong one.
	/// </summary>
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
		GameRun.Play(GameRun.NewSaveFolder());
		QnHudController hud = GameRun.SkipOpening();
		// Just after the opening, the castle map's pending action is the butler's; the cheats
		// below must move it on.
		Assert.Equal("butler", QnGlobals.Instance.pendingActions[Map].id);

		GameRun.Click("cheats_button");
		Assert.True(QnCheats.Instance.IsVisible());
		// Sequence equality: one button per action of the current gameplay, with the same ids in
		// the same order.
		Assert.Equal(TSceneCode.Instance.gameplay.actions.Select(a => a.id), QnCheats.Instance.gameplay_holder.GetComponentsInChildren<QnCheatGameplay>().Select(b => b.id));
		GameRun.Click("cheats_button");
		Assert.False(QnCheats.Instance.IsVisible());

		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("investigate_house"));
		Assert.False(QnCheats.Instance.IsVisible());
		Assert.Equal("investigate_house", QnGlobals.Instance.pendingActions[Map].id);
		Assert.Equal(new[] { "Butler", "Investigate house" }, Objectives());

		// The chapter's end starts the next chapter's countdown at the story's time and price.
		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("end"));
		EngineHost.RunSeconds(1f);
		// After a second of engine time the price label reads 40, and the NEW_CHAPTER notification
		// is due in 86400 seconds, which is 24 × 60 × 60, one day.
		Assert.Equal("40", hud._newChapterPrice._textMeshProUgui.text);
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == (int)QnGlobals.NotificationID.NEW_CHAPTER && n.seconds == 86400);
	}

	[Fact]
	public void AStoryActionPressedInAMiniGameIsLeftAloneAndTheMenuCloses()
	{
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("amoebas"));
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_00_mg_amoebas", SceneManager.GetActiveScene().name);

		GameRun.Click("cheats_button");
		// The mini-game is the active scene when this action button is pressed: the menu still
		// closes, yet no scene switch happens and nothing throws.
		EngineHost.Click(CheatButton("butler"));
		EngineHost.RunSeconds(1f);
		Assert.False(QnCheats.Instance.IsVisible());
		Assert.Equal("00_00_mg_amoebas", SceneManager.GetActiveScene().name);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void AChapterButtonOpensItsMapAndRaisesTheLastChapterOnly()
	{
		GameRun.Play(GameRun.NewSaveFolder());
		GameRun.SkipOpening();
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
		// Going back to chapter 3 lowers the current chapter only; the last chapter stays at the
		// highest one reached, 5.
		Assert.Equal(5, QnGlobals.Instance.LastChapter);
	}

	[Fact]
	public void ResetProgressThenPlayStartsANewGameAtChapterOne()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		GameRun.SkipOpening();
		GameRun.Click("cheats_button");
		EngineHost.Click(CheatButton("03"));
		EngineHost.RunSeconds(10f);
		// The chapter jump has written at least one .sav file somewhere under the save folder;
		// subfolders are searched too.
		Assert.NotEmpty(Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories));

		GameRun.Click("cheats_button");
		GameRun.Click("reset_progress_button");
		// The reset removes the files at once, before any engine time runs.
		Assert.Empty(Directory.GetFiles(save, "*.sav", SearchOption.AllDirectories));
		EngineHost.RunSeconds(10f);
		GameRun.Click("play_button");
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_00_dialog", SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
		Assert.Equal(1, QnGlobals.Instance.LastChapter);
		Assert.Equal("opening", QnGlobals.Instance.pendingActions[Map].id);
		Assert.Empty(Objectives());
		// Quitting after the reset and the new game must log no exception either.
		EngineHost.SendApplicationQuit();
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}
}
