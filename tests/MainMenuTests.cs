/*
 * Each test plays the game the way a player would. It starts or continues a save folder with
 * GameRun, clicks named objects, and moves simulated time on with EngineHost.RunSeconds. It then
 * checks the active scene, HUD fields, the globals and the notification manager's scheduled list.
 * Continue quits and replays the same save folder, so a test sees only what a restart keeps. The
 * chapter countdown is set directly with SetNewChapterCountdown(seconds, price), and each test's
 * waits are timed around that length.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The main menu and the chapters: the case board, the daily reward on the menu, the next chapter's
// countdown, paying to skip it, and the "to be continued" screen.
public class MainMenuTests
{
	/// <summary>
	/// The enum is cast once so the scheduled-notification checks can compare it with each entry's
	/// integer id.
	/// </summary>
	private const int NewChapter = (int)QnGlobals.NotificationID.NEW_CHAPTER;

	// The game closed and continued from its save: the continue lands on the main menu.
	internal static QnHudController Continue(string save)
	{
		EngineHost.SendApplicationQuit();
		GameRun.Play(save);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		// The HUD is fetched after the second Play, so callers get the restarted run's instance
		// rather than one held from before the quit.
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
		// With only the first chapter reached, no later case exists at all, and the go button only
		// appears once a case's popup opens.
		Assert.Null(GameObject.Find("case_02"));
		Assert.Null(GameObject.Find("hatching_01"));
		Assert.Null(GameObject.Find("go_button"));

		GameRun.Click("case_01");
		SceneMainMenu menu = (SceneMainMenu)QnGame.Instance.CurrentSceneScript;
		Assert.True(menu.popup.gameObject.activeSelf);
		// The title is compared with the localized text, so the check holds whatever language is
		// loaded.
		Assert.Equal(QnGame.Instance.GetLocalText("chapter_01"), menu.locationName._textMeshPro.text);

		GameRun.Click("go_button");
		EngineHost.RunSeconds(10f);
		GameRun.SkipOpening();
		Assert.Equal("01_00_castle_map", SceneManager.GetActiveScene().name);
		Assert.Equal(1, QnGlobals.Instance.CurrentChapter);
	}

	[Fact]
	public void TheDailyRewardOpensWhenDueAChosenPackIsCollectedAndTheSpecialOfferFollows()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		Assert.Null(GameObject.Find("pack_01"));

		// Setting the flag alone shows nothing; the main menu is loaded again so the flag is read
		// on the way in.
		QnGlobals.Instance.ShowDailyReward = true;
		QnGame.Instance.SwitchScene("00_01_main_menu");
		EngineHost.RunSeconds(10f);
		Assert.True(hud._spinningWheelButton.gameObject.activeSelf);

		// Day 1 is 20 coins, whichever pack is chosen; the next one is due in a day.
		GameRun.Click("pack_02");
		EngineHost.RunSeconds(4f);
		// Day 1 gives 20 coins, so reaching 50 means the new save started with 30.
		Assert.Equal(50, hud.Coins);
		Assert.Equal(1, QnGlobals.Instance.LastDailyRewardIndex);
		// 86400 is 24 × 60 × 60, so the entry must carry both the id and a one-day delay.
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == 2 && n.seconds == 86400);

		// Closing it starts the special offer, whose button shows it and whose own button takes
		// it in the shop's real-money tab.
		GameRun.Click("fullscreen_click");
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("pack_reward_02"));
		GameRun.Click("special_offer_button");
		EngineHost.RunSeconds(1f);
		GameRun.Click("get_special_offer_button");
		EngineHost.RunSeconds(2f);
		Assert.True(QnShop.Instance._specialOffer.gameObject.activeInHierarchy);
		string left = QnShop.Instance._specialOfferTimer._textMeshProUgui.text;
		// Only the hours and minutes are pinned, because the seconds depend on how long the clicks
		// took.
		Assert.StartsWith("23:59:", left);
		EngineHost.RunSeconds(5f);
		Assert.NotEqual(left, QnShop.Instance._specialOfferTimer._textMeshProUgui.text);
		Assert.DoesNotContain(EngineHost.LogLines, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void TheNextChaptersCountdownIsSharedUnlocksItAfterItsTimeAndGoOpensItsMap()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals.Instance.SetNewChapterCountdown(90, 50);
		// 29.5 of the 90 seconds leaves 60.5, which the timer shows as 00:01:00 with the half
		// second dropped.
		EngineHost.RunSeconds(29.5f);

		Assert.Equal(2, QnGlobals.Instance.LastChapter);
		Assert.Equal("00:01:00", hud._newChapterTime._textMeshProUgui.text);
		Assert.Equal("50", hud._newChapterPrice._textMeshProUgui.text);
		Assert.Contains(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);
		Assert.Null(GameObject.Find("go_to_chapter_button"));

		EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		// The share needs a reachable network and a dialog that reports success, so both are set
		// before the click.
		Facebook.Unity.FB.TestSendsNextDialog = true;
		GameRun.Click("new_chapter_fb_share");
		EngineHost.RunSeconds(1f);
		Assert.Equal(30, hud.Energy);
		Assert.True(QnGlobals.Instance.sharedChapterFb);

		// 29.5 + 1 + 61 makes 91.5 seconds, just past the 90-second countdown.
		EngineHost.RunSeconds(61f);
		Assert.False(QnGlobals.Instance.IsOnChapterCountdown());
		Assert.True(hud._newChapterUnlocked.gameObject.activeSelf);
		Assert.DoesNotContain(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);

		GameRun.Click("go_to_chapter_button");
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
		// The countdown is set before the quit, so only the save carries it into the restarted
		// run.
		QnHudController hud = Continue(save);
		// The screen the closed daily reward shows on the main menu.
		hud.ShowNewChapterScreen();
		EngineHost.RunSeconds(2f);

		// 49 is one coin short of the 50 price, the edge where paying must be refused.
		hud.UpdateCoins(49);
		GameRun.Click("pay_button");
		GameRun.Click("question_dialog_yes");
		EngineHost.RunSeconds(2f);
		// The refusal shows as the out-of-stuff panel's animator state, while the coins and the
		// remaining time stay as they were.
		Assert.True(hud._outOfStuff._animator.GetCurrentAnimatorStateInfo(0).IsName("anim_04"));
		Assert.Equal(49, hud.Coins);
		Assert.True(QnGlobals.Instance.NewChapterActualTime > 0);

		hud.UpdateCoins(60);
		GameRun.Click("pay_button");
		GameRun.Click("question_dialog_yes");
		// 60 − 50 leaves 10, taken at once on confirming, before any time is run.
		Assert.Equal(10, hud.Coins);
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("pay_button"));
		Assert.NotNull(GameObject.Find("go_to_chapter_button"));
		Assert.False(QnGlobals.Instance.IsOnChapterCountdown());
		Assert.DoesNotContain(UTNotifications.Manager.Instance.Scheduled, n => n.id == NewChapter);
	}

	[Fact]
	public void EndingChapterSevenShowsToBeContinuedAndItsButtonReturnsToTheMainMenu()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals.Instance.CurrentChapter = QnGlobals.Instance.LastChapter = 7;
		// With seven as both current and last chapter, starting a countdown leads within ten
		// seconds to the to-be-continued scene instead.
		QnGlobals.Instance.SetNewChapterCountdown(60, 50);
		EngineHost.RunSeconds(10f);

		Assert.Equal("00_00_to be continued_screen", SceneManager.GetActiveScene().name);
		Assert.Equal(7, QnGlobals.Instance.LastChapter);
		Assert.True(hud.toBeContinuedScreen.gameObject.activeSelf);
		// The spinning wheel button is hidden while this screen shows and returns on the main
		// menu.
		Assert.False(hud._spinningWheelButton.gameObject.activeSelf);

		GameRun.Click("to_be_continued_button");
		EngineHost.RunSeconds(10f);
		Assert.Equal("00_01_main_menu", SceneManager.GetActiveScene().name);
		Assert.False(hud.toBeContinuedScreen.gameObject.activeSelf);
		Assert.True(hud._spinningWheelButton.gameObject.activeSelf);
	}
}
