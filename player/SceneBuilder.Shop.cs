// The player's scene builder: the HUD's shop and rewards as their prefabs hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
	// The HUD's shop: its catalogue (data/Resources/ShopData.json), a tab for each of the
	// catalogue's tabs, item slots in the first child of the scroll area, and the starter pack item
	// that the store's "starter" product grants.
	private static QnShop BuildShop(Transform hud)
	{
		QnShop shop = (QnShop)Placeholder(typeof(QnShop), "shop", hud, 0, true);
		shop.shopData = Resources.Load<ShopData>("ShopData");
		shop._tabsHolder = new GameObject("tabs_holder", typeof(RectTransform));
		shop._tabsHolder.transform.SetParent(shop.transform, false);
		shop._shopTabs = new QnElement[shop.shopData.tabs.Count];
		for (int i = 0; i < shop._shopTabs.Length; i++)
		{
			QnShopTab tab = (QnShopTab)Placeholder(typeof(QnShopTab), "shop_tab_" + (i + 1).ToString("D2"), shop._tabsHolder.transform, 2, true);
			tab.tabId = i;
			shop._shopTabs[i] = tab.GetComponent<QnElement>();
		}
		shop._itemsHolderHolder = (ScrollRect)Placeholder(typeof(ScrollRect), "items_holder_holder", shop.transform, 0, true);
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
		Fill(shop, shop.transform, 1, true);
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
	// day holders and three packs, the clips of the out-of-stuff panel and the spend icons.
	private static void BuildRewards(QnHudController hud)
	{
		QnReward reward = hud._rewardAnimation.gameObject.AddComponent<QnReward>();
		reward._rewards = Icons(typeof(QnDailyReward.RewardType));
		Fill(reward, reward.transform, 1, true);

		QnDailyReward daily = hud._dailyReward.gameObject.AddComponent<QnDailyReward>();
		daily._data = Resources.Load<DailyRewardData>("DailyRewardData");
		daily._icons = Icons(typeof(QnDailyReward.RewardType));
		daily._holders = Elements(typeof(QnDailyBonusHolder), "holder", 7, daily.transform);
		daily._packs = Elements(typeof(QnElement), "pack", 3, daily.transform);
		daily._packRewards = Elements(typeof(QnElement), "pack_reward", 3, daily.transform);
		daily._packRewardsText = Elements(typeof(QnElement), "pack_reward_text", 3, daily.transform);
		daily._packRewardsPuff = Elements(typeof(QnElement), "pack_reward_puff", 3, daily.transform);
		daily._confetti = Elements(typeof(QnElement), "confetti", 3, daily.transform);
		Fill(daily, daily.transform, 1, true);

		// The out-of-stuff panel's clips: anim_02 hides it, anim_03 .. anim_06 show it out of stars,
		// cash, energy or photos.
		Clips(hud._outOfStuff.gameObject, 6);
		hud._spendTypeImages = Icons(typeof(QnHudController.SpendType));

		// The free gift button opens the shop's energy tab, as the prefab wires it.
		OnClick(hud._freeGiftButton.GetComponent<QnEvent>(), hud.GetFreeGift);
	}
}
