using System;
using System.Reflection;
using Facebook.Unity;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UTNotifications;
using Xunit;

// The shop and the free extras of a new game: buying with coins and with real money, a broken
// daily streak, the rewarded ad, the invite and energy over time.
public class ShopTests
{
	[Fact]
	public void TheShopOpensPagesBuysWithCoinsAndCloses()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		QnHudController hud = MainMenuTests.Continue(save);
		QnShop shop = QnShop.Instance;
		Assert.Null(GameObject.Find("buy_btn"));

		// A new game has 30 coins. The hints tab shows three items a page: the follow item, 5 hints
		// for 10 coins and 5 magnets, then on the next page 20 hints for 35 coins.
		GameRun.Click("free_gift_button");
		EngineHost.RunSeconds(2f);
		GameRun.Click("shop_tab_01");
		EngineHost.RunSeconds(2f);
		Assert.False(shop._shopItems[2].gameObject.activeSelf);
		GameRun.Click("right_page_button");
		EngineHost.RunSeconds(1f);
		EngineHost.Click(shop._shopItems[2]._qnShopItem.buyBtn);
		Assert.True(hud._outOfStuff._animator.GetCurrentAnimatorStateInfo(0).IsName("anim_04"));
		Assert.False(hud._questionDialog.gameObject.activeSelf);
		EngineHost.RunSeconds(1f);
		GameRun.Click("out_of_cash_close_button");
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("out_of_cash_close_button"));

		GameRun.Click("left_page_button");
		EngineHost.RunSeconds(1f);
		Assert.False(shop._shopItems[2].gameObject.activeSelf);
		GameRun.Click("buy_btn");
		GameRun.Click("question_dialog_yes");
		EngineHost.RunSeconds(1f);
		Assert.Equal(20, hud.Coins);
		Assert.Equal(20, hud.Hint);
		Assert.Null(GameObject.Find("buy_btn"));

		GameRun.Click("free_gift_button");
		EngineHost.RunSeconds(2f);
		GameRun.Click("close_button");
		EngineHost.RunSeconds(1f);
		Assert.False(shop.IsShopVisible());
		Assert.Null(GameObject.Find("buy_btn"));
	}

	[Fact]
	public void ARealMoneyPurchaseAnswersUnpaidAndGrantsOnlyWhenTheTestPays()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnShop shop = QnShop.Instance;

		// The real-money tab's first item is a pack of coins.
		shop.ShowShop(2);
		QnShopItem coins = shop._shopItems[0]._qnShopItem;

		coins.Buy();
		Assert.Equal("The purchase was not completed.", hud._notifyDialogText._textMeshProUgui.text);
		Assert.Equal(30, hud.Coins);

		GameRun.Click("notify_dialog_button");
		UnityPurchasing.TestPaysNextPurchase = true;
		coins.Buy();
		Assert.Equal(130, hud.Coins);
		Assert.False(hud._notifyDialog.gameObject.activeSelf);
		Assert.False(shop.IsShopVisible());
	}

	[Fact]
	public void AMissedDayIsRestoredForCoinsOrTheStreakIsReset()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals globals = QnGlobals.Instance;

		// Two days missed after day 1: restore or reset instead of the packs.
		globals.LastDailyRewardIndex = 1;
		globals.MissedDays = 2;
		hud.ShowDailyReward();
		EngineHost.RunSeconds(1f);
		Assert.Null(GameObject.Find("pack_01"));
		Assert.Equal("RESTORE FOR 10", QnDailyReward.Instance.continueButtonText._textMeshProUgui.text);
		GameRun.Click("continue_button");
		GameRun.Click("question_dialog_yes");
		Assert.Equal(20, hud.Coins);
		Assert.Equal(3, globals.LastDailyRewardIndex);
		Assert.Equal(0, globals.MissedDays);
		EngineHost.RunSeconds(1f);
		Assert.NotNull(GameObject.Find("pack_01"));

		hud.HideDailyReward();
		globals.MissedDays = 1;
		hud.ShowDailyReward();
		EngineHost.RunSeconds(1f);
		GameRun.Click("reset_button");
		GameRun.Click("question_dialog_yes");
		Assert.Equal(0, globals.LastDailyRewardIndex);
		Assert.Equal(20, hud.Coins);
	}

	[Fact]
	public void TheVideoButtonFindsNoAdAndTheAdsCompleteResultGrantsTwentyEnergyAndIsSaved()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		QnHudController hud = MainMenuTests.Continue(save);
		Assert.Contains("Fetch", HZIncentivizedAd.Calls);

		// No ad is available, so none is shown; its results come to the listener the shop gives it.
		int asked = HZIncentivizedAd.Calls.Count;
		GameRun.Click("watch_video_button");
		Assert.Equal(new[] { "IsAvailable" }, HZIncentivizedAd.Calls.GetRange(asked, HZIncentivizedAd.Calls.Count - asked));
		HZIncentivizedAd.AdDisplayListener listener = (HZIncentivizedAd.AdDisplayListener)typeof(QnShop)
			.GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(QnShop.Instance);
		listener("incentivized_result_incomplete", string.Empty);
		Assert.Equal(0, hud.Energy);
		listener("incentivized_result_complete", string.Empty);
		Assert.Equal(20, hud.Energy);

		Assert.Equal(20, GameRun.Play(save).Energy);
	}

	// An offline check lets the next one start: the invite pressed offline is not sent, the one
	// pressed online is.
	[Fact]
	public void AnInviteAfterAnOfflineOneGivesFiftyEnergyOnceADay()
	{
		string save = GameRun.NewSaveFolder();
		GameRun.Play(save);
		QnHudController hud = MainMenuTests.Continue(save);
		QnShop shop = QnShop.Instance;
		GameRun.Click("free_gift_button");
		EngineHost.RunSeconds(2f);

		int asked = FB.Calls.Count;
		GameRun.Click("facebook_invite_friends");
		EngineHost.RunSeconds(1f);
		Assert.Equal(asked, FB.Calls.Count);
		Assert.False(QnGame.Instance.IsCheckingConnection());
		EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
		FB.TestSendsNextDialog = true;
		GameRun.Click("facebook_invite_friends");
		EngineHost.RunSeconds(1f);
		Assert.StartsWith("AppRequest", FB.Calls[FB.Calls.Count - 1]);
		Assert.Equal(50, hud.Energy);

		// The invite is offered again only a day later.
		shop.HideShop();
		hud.GetFreeGift();
		Assert.False(shop._facebookInviteFriends.gameObject.activeSelf);
		shop.HideShop();
		QnGlobals.Instance.LastInvite = DateTime.Now.AddHours(-24);
		hud.GetFreeGift();
		Assert.True(shop._facebookInviteFriends.gameObject.activeSelf);
	}

	[Fact]
	public void EnergyComesBackAPointEveryTwoMinutesUpToItsMaximum()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		hud.Energy = 99;
		// The day-7 reward's bar of 100.
		QnDailyReward.Instance.Award(QnDailyReward.RewardType.EXTEND_ENERGY, 100);
		Assert.Contains(Manager.Instance.Scheduled, n => n.seconds == 120);

		EngineHost.RunSeconds(118f);
		Assert.Equal(99, hud.Energy);
		EngineHost.RunSeconds(2f);
		Assert.Equal(100, hud.Energy);
		Assert.False(hud.EnergyTimerActive);
	}
}
