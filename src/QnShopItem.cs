/*
 * Shows one purchasable entry in the shop and handles buying it. SetShopItem copies a
 * ShopData.ShopItem into the view and into the fields that Buy and ConfirmBuy later read. Coin
 * items are confirmed through a dialog, then charged and awarded here; real-money items are passed
 * to the purchasing service by product id.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class <c>QnShopItem</c>.  Used in Shop scene for displaying items.
/// </summary>
public class QnShopItem : QnBehaviour
{
    [Header("Shop item properties")]
    public GameObject buyBtn;                  // the buy button
    public TextMeshProUGUI priceText;          // the text field for the cost
    public TextMeshProUGUI title;              // the text field with the item name
    public Image image;                        // image button
    public Image currency;                     // coins or real money
    public QnElement specialOffer;
    public TextMeshProUGUI specialOfferText;
    public QnElement mostPopular;
    public QnElement bestOffer;

    public String _productId = String.Empty;

    public QnDailyReward.RewardType type;
    public bool realMoney;
    public int price;
    public int count;

    /// <summary>
    /// A store-formatted price, shown instead of the number for real-money items.
    /// </summary>
    private string priceString = String.Empty;                          // the string with the price

    public string ProductId
    {
        get
        {
            return _productId;
        }
    }

    void Start()
    {
        // Inspector values are applied only when price is positive; an item left at zero keeps its
        // view until SetShopItem fills it.
        if (price > 0)
        {
            SetPrice(price, realMoney, priceString);
            SetCurrency(realMoney);
        }
    }

    /// <summary>
    /// Function <c>SetShopItem</c>.
    /// Sets the shop item
    /// </summary>

    public void SetShopItem(ShopData.ShopItem item)
    {
        SetType(item.type);
        SetPrice(item.price, item.realMoney, item.priceString);
        SetImage(item.image);
        SetCount(item.count);
        SetQuantity(item.name);

        SetSpecialOffer(item.specialOfferText);
        SetMostPopular(item.mostPopular);
        SetBestOffer(item.bestOffer);
        SetProductId(item.productId);
    }

    /// <summary>
    /// Function <c>SetPrice</c>.
    /// sets the price for the item
    /// </summary>
    public void SetPrice(float itemPrice, bool realMoney, string priceString = null)
    {
        // The price is truncated to an int for the coin check, so 4.99 becomes 4. For real-money
        // items the numeric text is then replaced by priceString.
        price = (int) itemPrice;
        priceText.text = itemPrice.ToString();
        this.priceString = priceString;
        if (realMoney)
        {
            priceText.text = priceString;
        }
        this.realMoney = realMoney;
        SetCurrency(realMoney);
    }

    /// <summary>
    /// Function <c>SetImage</c>.
    /// sets the image for the item
    /// </summary>
    public void SetImage(Sprite sp)
    {
        image.sprite = sp;
        QnUtil.SetImageSpriteSize(ref image, 1000f);
    }

    public void SetType(QnDailyReward.RewardType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Function <c>SetQuantity</c>.
    /// sets the text on the item
    /// </summary>
    public void SetQuantity(string quant)
    {
        title.text = quant;
    }

    public void SetCurrency(bool realMoney)
    {
        if (currency)
        {
            // The coin icon is shown only for items priced in coins.
            currency.gameObject.SetActive(!realMoney);
        }
    }

    public void SetSpecialOffer(string val)
    {
        // Only an exactly empty string hides the badge. Any other value, null included, shows it
        // with the localized suffix appended.
        if (val == string.Empty)
        {
            specialOffer.Hide(0f, true);
        } else
        {
            specialOffer.Show();
            specialOfferText.text = val + " " + game.GetLocalText("shop_special_free");
        }
    }

    public void SetMostPopular(bool yes)
    {
        if (yes)
        {
            mostPopular.Show();
        }
        else
        {
            mostPopular.Hide(0f, true);
        }
    }

    public void SetBestOffer(bool yes)
    {
        if (yes)
        {
            bestOffer.Show();
        }
        else
        {
            bestOffer.Hide(0f, true);
        }
    }

    public void SetProductId(string id)
    {
        _productId = id;
    }

    public void SetCount(int count)
    {
        this.count = count;
    }

    public void Buy()
    {
        // Coin items need at least the price in coins, so 100 coins can buy a 100-coin item;
        // confirming the dialog calls ConfirmBuy.
        if (realMoney)
        {
            TGlobalSingleton<QnPurchasing>.Instance.Buy(_productId);
        } else if (TPlainSingleton<QnHudController>.Instance.Coins >= price)
        {
            TPlainSingleton<QnHudController>.Instance.AssignQuestionDialogAction("ARE YOU SURE YOU WANT TO SPEND " + price + " <sprite index=\"0\">?", ConfirmBuy);
        } else
        {
            TPlainSingleton<QnHudController>.Instance.ShowOutOfCash();
        }
    }

    public void ConfirmBuy()
    {
        TPlainSingleton<QnHudController>.Instance.HideQuestionDialog();
        TPlainSingleton<QnHudController>.Instance.UpdateCoins(TPlainSingleton<QnHudController>.Instance.Coins - price);

        // The reward popup uses the item's sprite when an image is assigned.
        if (image)
        {
            TGlobalSingleton<QnReward>.Instance.SetRewardItem(image.sprite, type, count);
        } else
        {
            TGlobalSingleton<QnReward>.Instance.SetRewardItem(type, count);
        }
        TGlobalSingleton<QnDailyReward>.Instance.Award(type, count);

        // When the item is bought from the open shop, the shop is hidden and the item list is
        // refreshed 0.7 s later through Invoke by name, so UpdateItems must keep its name.
        if (TGlobalSingleton<QnShop>.Instance.IsShopVisible())
        {
            TGlobalSingleton<QnShop>.Instance.HideShop();

            TPlainSingleton<QnHudController>.Instance.SetShopRewardAnimation();

            Invoke("UpdateItems", 0.7f);
        }

        TGlobalSingleton<QnAudio>.Instance.PlayEffect("cha_ching", false, 0.1f);
        TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);
    }

    public void UpdateItems()
    {
        TGlobalSingleton<QnShop>.Instance.SwitchItems();
    }
}
