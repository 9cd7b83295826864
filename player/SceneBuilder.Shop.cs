// The player's scene builder: the HUD's shop, rewards, special offer, the chapter screens and the
// social buttons as their prefabs hold them, each button wired to the handler the prefab calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
	// The HUD's shop: its catalogue (data/Resources/ShopData.json), a tab for each of the
	// catalogue's tabs, item slots in the first child of the scroll area, and the starter pack item
	// that the store's "starter" product grants. The shop's panel shows while its clips anim_01
	// (open), anim_03 and anim_04 (a tab's swap) play, and hides under anim_02 (close).
	private static QnShop BuildShop(Transform hud)
	{
		QnHudController controller = hud.GetComponent<QnHudController>();
		QnShop shop = (QnShop)Placeholder(typeof(QnShop), "shop", hud, 0, true);
		shop._shop = shop.gameObject.AddComponent<QnElement>();
		Transform panel = Panel(shop._shop, 4, "anim_01", "anim_03", "anim_04");
		shop.shopData = Resources.Load<ShopData>("ShopData");
		shop._tabsHolder = new GameObject("tabs_holder", typeof(RectTransform));
		shop._tabsHolder.transform.SetParent(panel, false);
		shop._shopTabs = new QnElement[shop.shopData.tabs.Count];
		for (int i = 0; i < shop._shopTabs.Length; i++)
		{
			QnShopTab tab = (QnShopTab)Placeholder(typeof(QnShopTab), "shop_tab_" + (i + 1).ToString("D2"), shop._tabsHolder.transform, 2, true);
			tab.tabId = i;
			shop._shopTabs[i] = tab.GetComponent<QnElement>();
		}
		shop._itemsHolderHolder = (ScrollRect)Placeholder(typeof(ScrollRect), "items_holder_holder", panel, 0, true);
		GameObject row = new GameObject("items_holder", typeof(RectTransform));
		row.transform.SetParent(shop._itemsHolderHolder.transform, false);
		shop._shopItems = new QnElement[6];
		for (int i = 0; i < shop._shopItems.Length; i++)
		{
			shop._shopItems[i] = ShopItem("shop_item_" + (i + 1).ToString("D2"), row.transform).GetComponent<QnElement>();
		}
		QnShopItem starter = ShopItem("special_offer", row.transform);
		starter.type = QnDailyReward.RewardType.STARTER_PACK;
		starter._productId = "starter";
		shop._specialOffer = starter.GetComponent<QnElement>();
		Fill(shop, panel, 1, true);

		// The page arrows, the close button, the free items: follow, invite, rate and the rewarded
		// video, each button inside the item that the pages show or hide.
		OnClick(shop._leftPageButton.GetComponent<QnEvent>(), shop.LeftPage);
		OnClick(shop._rightPageButton.GetComponent<QnEvent>(), shop.RightPage);
		Button("close_button", panel, shop.HideShop);
		Inside(shop._facebookFollowBg.transform, shop._facebookFollowBgButton, shop._facebookFollowBgButtonText);
		Inside(shop._facebookFollowGame.transform, shop._facebookFollowGameButton, shop._facebookFollowGameButtonText);
		Inside(shop._rateUsHolder.transform, shop._rateUsButton, shop._rateUsText);
		Inside(shop._specialOffer.transform, shop._specialOfferTimer);
		OnClick(shop._facebookFollowBgButton.GetComponent<QnEvent>(), controller.OpenFollowBgOnFacebook);
		OnClick(shop._facebookFollowGameButton.GetComponent<QnEvent>(), controller.OpenFollowGameOnFacebook);
		OnClick(shop._rateUsButton.GetComponent<QnEvent>(), controller.RateApp);
		OnClick(shop._facebookInviteFriends.gameObject.AddComponent<QnDefaultEvent>(), controller.InviteFacebookFriends);
		OnClick(shop._watchVideoButton.GetComponent<QnEvent>(), controller.ShowVideoAd);
		return shop;
	}

	// A shop item whose buy button buys it, as the prefab wires it.
	private static QnShopItem ShopItem(string name, Transform parent)
	{
		QnShopItem item = (QnShopItem)Placeholder(typeof(QnShopItem), name, parent, 2, true);
		item.gameObject.AddComponent<QnElement>();
		OnClick(item.buyBtn.AddComponent<QnDefaultEvent>(), item.Buy);
		return item;
	}

	// The HUD's rewards: the reward popup (QnReward) with an icon for each reward type, the daily
	// reward panel (QnDailyReward) with its data (data/Resources/DailyRewardData.json), the seven
	// day holders and three packs, and the spend icons.
	private static void BuildRewards(QnHudController hud)
	{
		QnReward reward = hud._rewardAnimation.gameObject.AddComponent<QnReward>();
		reward._rewards = Icons(typeof(QnDailyReward.RewardType));
		Fill(reward, reward.transform, 1, true);

		// The daily reward's panel shows under its clip anim_01 and hides under anim_02. The
		// holders lie in the seven-day strip; the packs, their rewards and confetti in the packs'
		// group; the restore and reset buttons in the reset group; the day-seven claim in the
		// extended bar's group; the direct claim in the extend display; a tap anywhere, shown
		// once a reward is taken, closes it.
		QnDailyReward daily = hud._dailyReward.gameObject.AddComponent<QnDailyReward>();
		Transform panel = Panel(hud._dailyReward, 2, "anim_01");
		daily._data = Resources.Load<DailyRewardData>("DailyRewardData");
		Fill(daily, panel, 1, true);
		daily._icons = Icons(typeof(QnDailyReward.RewardType));
		daily._holders = Elements(typeof(QnDailyBonusHolder), "holder", 7, daily.sevenDaysGroup.transform);
		Transform packs = daily.packsGroup.transform;
		daily._packs = Elements(typeof(QnElement), "pack", 3, packs);
		daily._packRewards = Elements(typeof(QnElement), "pack_reward", 3, packs);
		daily._packRewardsText = Elements(typeof(QnElement), "pack_reward_text", 3, packs);
		daily._packRewardsPuff = Elements(typeof(QnElement), "pack_reward_puff", 3, packs);
		daily._confetti = Elements(typeof(QnElement), "confetti", 3, packs);
		for (int i = 0; i < daily._packs.Length; i++)
		{
			int pack = i;
			OnClick(daily._packs[i].gameObject.AddComponent<QnDefaultEvent>(), () => daily.ChoosePack(pack));
		}
		Inside(daily.resetGroup.transform, daily.dailyNotice, daily.continueButtonText);
		Button("reset_button", daily.resetGroup.transform, daily.ResetChain);
		Button("continue_button", daily.resetGroup.transform, daily.PayToContinueChain);
		Button("claim_extended_bar_button", daily.extendedBarGroup.transform, daily.ClaimExtendedBar);
		Inside(daily._extendDisplay.transform, daily._extendDisplayProgress, daily._claimButton);
		OnClick(daily._claimButton.GetComponent<QnEvent>(), daily.ClaimReward);
		OnClick(daily._fullscreenClick.gameObject.AddComponent<QnDefaultEvent>(), hud.HideDailyReward);

		hud._spendTypeImages = Icons(typeof(QnHudController.SpendType));

		// The free gift button opens the shop's energy tab, as the prefab wires it.
		OnClick(hud._freeGiftButton.GetComponent<QnEvent>(), hud.GetFreeGift);
		BuildOffers(hud);
	}

	// The main menu's special offer button, the offer's panel (shown under anim_01, hidden under
	// anim_02) with its countdown and the button that takes it, and the rewarded video button; the
	// new chapter's screen, the to-be-continued screen and the social buttons.
	private static void BuildOffers(QnHudController hud)
	{
		OnClick(hud._specialOfferButton.GetComponent<QnEvent>(), hud.ShowSpecialOffer);
		Transform offer = Panel(hud._specialOffer, 2, "anim_01");
		hud._specialOfferCountdown.transform.SetParent(offer, false);
		Button("get_special_offer_button", offer, hud.GetSpecialOffer);
		OnClick(hud._watchVideoButton.GetComponent<QnEvent>(), hud.ShowVideoAd);

		// The new chapter's screen shows under anim_01 and hides under anim_02. In it, the
		// animated part shows the locked part (the countdown, its price and the pay button) under
		// anim_03 and the unlocked part (the button that opens the chapter) under anim_01; the
		// share button beside them.
		Transform screen = Panel(hud._newChapterScreen, 2, "anim_01");
		QnElement anim = hud._newChapterScreenAnim;
		Inside(screen, anim, hud._newChapterFbShare, hud._newChapterThumbnail, hud._newChapterText, hud._newChapterTitleText);
		Inside(anim.transform, hud._newChapterLocked, hud._newChapterUnlocked);
		Inside(hud._newChapterLocked.transform, hud._newChapterWeeks, hud._newChapterDays, hud._newChapterTime, hud._newChapterPrice);
		Clips(anim.gameObject, 3);
		Idle(anim);
		Shows(anim, hud._newChapterLocked.gameObject, "anim_03");
		Shows(anim, hud._newChapterUnlocked.gameObject, "anim_01");
		Button("pay_button", hud._newChapterLocked.transform, hud.PayForNewChapter);
		Button("go_to_chapter_button", hud._newChapterUnlocked.transform, hud.GoToLastChapterFromNewChapterScreen);
		OnClick(hud._newChapterFbShare.gameObject.AddComponent<QnDefaultEvent>(), hud.ShareChapter);
		Button("to_be_continued_button", hud.toBeContinuedScreen.transform, hud.CloseToBeContinued);

		OnClick(hud._facebookBtn.GetComponent<QnEvent>(), hud.LoginFacebook);
		OnClick(hud._gpgButton.GetComponent<QnEvent>(), hud.GPGButton);
		Button("gpg_achievements_button", hud._gpgButton.transform.parent, hud.ShowGPGAchievements);
	}

	// Puts the parts inside their holder, as the prefab nests them.
	private static void Inside(Transform holder, params QnElement[] parts)
	{
		foreach (QnElement part in parts)
		{
			part.transform.SetParent(holder, false);
		}
	}
}
