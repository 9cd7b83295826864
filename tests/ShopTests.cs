using System;
using System.Reflection;
using Facebook.Unity;
using Heyzap;
using UnityEngine;
using UnityEngine.Purchasing;
using UTNotifications;
using Xunit;

// The shop and the free extras of a new game: buying with coins and with real money, the daily
// reward, the rewarded ad, the social rewards and energy over time.
public class ShopTests
{
	[Fact]
	public void ACoinItemIsBoughtOnceConfirmedAndTooFewCoinsShowOutOfCash()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnShop shop = QnShop.Instance;

		// A new game has 30 coins. Tab 0, item 1: 5 hints for 10 coins.
		shop.ShowShop(0);
		shop._shopItems[0]._qnShopItem.Buy();
		GameRun.Click("question_dialog_yes");
		Assert.Equal(20, hud.Coins);
		Assert.Equal(20, hud.Hint);
		Assert.False(shop.IsShopVisible());

		// Item 3: 20 hints for 35 coins.
		shop.ShowShop(0);
		shop._shopItems[2]._qnShopItem.Buy();
		Assert.True(hud._outOfStuff.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("anim_04"));
		Assert.False(hud._questionDialog.gameObject.activeSelf);
		Assert.Equal(20, hud.Hint);
	}

	[Fact]
	public void ARealMoneyPurchaseAnswersUnpaidAndGrantsOnlyWhenTheTestPays()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnShop shop = QnShop.Instance;

		// The store knows the catalogue's products, so the real-money tab opens with their prices.
		shop.ShowShop(2);
		QnShopItem coins = shop._shopItems[0]._qnShopItem;
		Assert.Equal("$0.99", coins.priceText.text);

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
	public void TheDailyRewardGrantsTheDaysRewardAndAMissedDayIsRestoredForCoins()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnGlobals globals = QnGlobals.Instance;

		// Day 1 is 20 coins, whichever pack is chosen; the next one is due in a day.
		hud.ShowDailyReward();
		QnDailyReward.Instance.ChoosePack(1);
		EngineHost.RunSeconds(4f);
		Assert.Equal(50, hud.Coins);
		Assert.Equal(1, globals.LastDailyRewardIndex);
		Assert.Contains(Manager.Instance.Scheduled, n => n.id == 2 && n.seconds == 86400);
		hud.HideDailyReward();
		Assert.True(globals.SpecialOfferTimerStarted);

		globals.MissedDays = 2;
		hud.ShowDailyReward();
		Assert.Equal("RESTORE FOR 10", QnDailyReward.Instance.continueButtonText._textMeshProUgui.text);
		QnDailyReward.Instance.PayToContinueChain();
		GameRun.Click("question_dialog_yes");
		Assert.Equal(40, hud.Coins);
		Assert.Equal(3, globals.LastDailyRewardIndex);
		Assert.Equal(0, globals.MissedDays);
	}

	[Fact]
	public void TheRewardedAdsCompleteResultGrantsTwentyEnergyAndIsSavedTheIncompleteOneNothing()
	{
		string save = GameRun.NewSaveFolder();
		QnHudController hud = GameRun.Play(save);
		Assert.Contains("Fetch", HZIncentivizedAd.Calls);

		// No ad is available, so none is shown; its results come to the listener the shop gives it.
		hud.ShowVideoAd();
		Assert.Equal("IsAvailable", HZIncentivizedAd.Calls[HZIncentivizedAd.Calls.Count - 1]);
		HZIncentivizedAd.AdDisplayListener listener = (HZIncentivizedAd.AdDisplayListener)typeof(QnShop)
			.GetField("listener", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(QnShop.Instance);
		listener("incentivized_result_incomplete", string.Empty);
		Assert.Equal(0, hud.Energy);
		listener("incentivized_result_complete", string.Empty);
		Assert.Equal(20, hud.Energy);

		Assert.Equal(20, GameRun.Play(save).Energy);
	}

	[Fact]
	public void AnInviteGivesFiftyEnergyOnceADayAndAChapterShareThirty()
	{
		QnHudController hud = GameRun.Play(GameRun.NewSaveFolder());
		QnShop shop = QnShop.Instance;
		// Online, and the player sends the invite and the share.
		EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);

		hud.GetFreeGift();
		Assert.True(shop._facebookInviteFriends.gameObject.activeSelf);
		FB.TestSendsNextDialog = true;
		hud.InviteFacebookFriends();
		EngineHost.RunSeconds(1f);
		Assert.Equal(50, hud.Energy);

		// The invite is offered again only a day later.
		shop.HideShop();
		hud.GetFreeGift();
		Assert.False(shop._facebookInviteFriends.gameObject.activeSelf);
		shop.HideShop();
		QnGlobals.Instance.LastInvite = DateTime.Now.AddHours(-24);
		hud.GetFreeGift();
		Assert.True(shop._facebookInviteFriends.gameObject.activeSelf);

		FB.TestSendsNextDialog = true;
		hud.ShareChapter();
		EngineHost.RunSeconds(1f);
		Assert.Equal(80, hud.Energy);
		Assert.True(QnGlobals.Instance.sharedChapterFb);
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
