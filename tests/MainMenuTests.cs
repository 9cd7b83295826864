using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main menu and the chapters: the case board, the daily reward on the menu, the next chapter's
// countdown, paying to skip it, and the "to be continued" screen.
public class MainMenuTests
{
	private const int NewChapter = (int)QnGlobals.NotificationID.NEW_CHAPTER;

	// The game closed and continued from its save: the continue lands on the main menu.
	private static QnHudController Continue(string save)
	{
		EngineHost.SendApplicationQuit();
		GameRun.Play(save);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		return QnHudController.Instance;
	}

	[Fact]
	public void TheCaseBoardUnlocksTheCasesUpToTheLastChapterAndACaseOpensItsChapter()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		QnHudController hud = Continue(save);
		Assert.True(hud._spinningWheelButton.gameObject.activeSelf);
		QnCase first = GameObject.Find("case_01").GetComponent<QnCase>();
		Assert.Equal(QnEvent.EventState.ENABLED, first.currentState);
		Assert.False(first.locked.gameObject.activeSelf);
		Assert.Null(GameObject.Find("case_02"));
		Assert.Null(GameObject.Find("hatching_01"));
		Assert.Null(GameObject.Find("go_button"));

		GameRun.Click("case_01");
		SceneMainMenu menu = (SceneMainMenu)QnGame.Instance.CurrentSceneScript;
		Assert.True(menu.popup.gameObject.activeSelf);
		Assert.Equal(QnGame.Instance.GetLocalText("chapter_01"), menu.locationName._textMeshPro.text);

		GameRun.Click("go_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();
		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
	}

	[Fact]
	public void TheDailyRewardOpensOnTheMainMenuWhenDue()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnDailyReward daily = hud._dailyReward.GetComponent<QnDailyReward>();
		Assert.True(daily._packRewards[0].gameObject.activeSelf);

		QnGlobals.Instance.ShowDailyReward = true;
		QnGame.Instance.SwitchScene("00_01_main_menu");
		EngineHost.RunSeconds(10f);

		Assert.False(daily._packRewards[0].gameObject.activeSelf);
		Assert.True(daily._packs[0].gameObject.activeSelf);
		Assert.True(hud._spinningWheelButton.gameObject.activeSelf);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void TheNextChaptersCountdownUnlocksItAfterItsTimeAndGoOpensItsMap()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals.Instance.SetNewChapterCountdown(90, 50);
		EngineHost.RunSeconds(29.5f);

		Assert.Equal(2, QnGlobals.Instance.LastChapter);
		Assert.Equal("00:01:00", hud._newChapterTime._textMeshProUgui.text);
		Assert.Equal("50", hud._newChapterPrice._textMeshProUgui.text);
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);

		EngineHost.RunSeconds(61f);
		Assert.False(QnGlobals.Instance.IsOnChapterCountdown());
		Assert.True(hud._newChapterUnlocked.gameObject.activeSelf);
		Assert.DoesNotContain(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);

		hud.GoToLastChapterFromNewChapterScreen();
		EngineHost.RunSeconds(10f);
		Assert.Equal("02_00_marina_map", SceneManager.GetActiveScene().name);
		Assert.Equal(2, QnGlobals.Instance.CurrentChapter);
	}

	// The price holds through a reload, where it is not saved.
	[Fact]
	public void PayingSkipsTheCountdownForItsPriceAndTooFewCoinsShowOutOfCash()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		QnGlobals.Instance.SetNewChapterCountdown(3600, 50);
		QnHudController hud = Continue(save);

		hud.UpdateCoins(49);
		hud.PayForNewChapter();
		GameRun.Click("question_dialog_yes");
		EngineHost.RunSeconds(2f);
		Assert.True(hud._outOfStuff._animator.GetCurrentAnimatorStateInfo(0).IsName("anim_04"));
		Assert.Equal(49, hud.Coins);
		Assert.True(QnGlobals.Instance.NewChapterActualTime > 0);

		hud.UpdateCoins(60);
		hud.PayForNewChapter();
		GameRun.Click("question_dialog_yes");
		Assert.Equal(10, hud.Coins);
		Assert.False(QnGlobals.Instance.IsOnChapterCountdown());
		Assert.DoesNotContain(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);
	}

	[Fact]
	public void EndingChapterSevenShowsToBeContinuedAndItsButtonReturnsToTheMainMenu()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals.Instance.CurrentChapter = QnGlobals.Instance.LastChapter = 7;
		QnGlobals.Instance.SetNewChapterCountdown(60, 50);
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_00_to be continued_screen", SceneManager.GetActiveScene().name);
		Assert.Equal(7, QnGlobals.Instance.LastChapter);
		Assert.True(hud.toBeContinuedScreen.gameObject.activeSelf);
		Assert.False(hud._spinningWheelButton.gameObject.activeSelf);

		hud.CloseToBeContinued();
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		Assert.False(hud.toBeContinuedScreen.gameObject.activeSelf);
		Assert.True(hud._spinningWheelButton.gameObject.activeSelf);
	}
}
