/*
 * Editor-created asset listing shop tabs, each a named list of items with reward type, count,
 * image, price settings and display flags such as mostPopular and bestOffer.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "ShopData", menuName = "Data/Shop", order = 2)]
public class ShopData : ScriptableObject
{	
	[System.Serializable]
	public class ShopTab {
		public string name = string.Empty;
		public List<ShopItem> items = new List<ShopItem>();
	}

	[System.Serializable]
	public class ShopItem {
		public string name = string.Empty;
		public QnDailyReward.RewardType type;
		public int count = 1;
		public Sprite image;
		public bool realMoney = false;
		public float price = 0;
		public bool custom = false;
		/// <summary>
		/// Kept out of the Inspector, so it is not edited in the asset; this class only gives it
		/// the empty default.
		/// </summary>
		[HideInInspector]
		public string priceString = string.Empty;
		public string specialOfferText = string.Empty;
		public string productId = string.Empty;
		public bool mostPopular = false;
		public bool bestOffer = false;
	}

	public List<ShopTab> tabs = new List<ShopTab>();
}
