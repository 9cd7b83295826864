/*
 * Runs Unity in-app purchasing through a global singleton. InitializePurchasing registers as
 * consumables each shop product with a non-empty id, plus "starter". Unity then calls
 * OnInitialized, which stores the controller and extension provider and copies localized prices
 * into the shop data. Buy records the requested id in _processingId before starting the purchase.
 * ProcessPurchase grants a reward only when the purchased product matches that recorded id. Debug
 * builds use the mock billing system.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class QnPurchasing : TGlobalSingleton<QnPurchasing>, IStoreListener
{
// Start Of In-App-Purchasing
    static IStoreController m_StoreController;          // The Unity Purchasing system.
    static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    
    /// <summary>
    /// Holds the id from the last Buy call. It stays empty until then, so an earlier purchase
    /// callback falls into the unrecognized branch.
    /// </summary>
    string _processingId = string.Empty;

    public void InitializePurchasing()
    {
        // Initialization is skipped only after OnInitialized has stored both objects, so calls
        // made before that begin another initialization.
        if(IsInitialized()) 
            return;

        var module = StandardPurchasingModule.Instance();

        if (Debug.isDebugBuild)
            module.useMockBillingSystem = true;

        var builder = ConfigurationBuilder.Instance(module);

        SetPurchasableItems (ref builder, QnShop.Instance.shopData); // Setup the offers

        UnityPurchasing.Initialize(this, builder);
    }
    
    public void SetPurchasableItems (ref ConfigurationBuilder builder, ShopData shopData)
    {
        // The product list is cleared first so the builder holds only this shop's products.
        builder.products.Clear();

        for (int tabIndex = 0; tabIndex < shopData.tabs.Count; tabIndex++)
            for (int itemIndex = 0; itemIndex < shopData.tabs[tabIndex].items.Count; itemIndex++)
            {
                if (shopData.tabs[tabIndex].items[itemIndex].productId == string.Empty) // Dummy product, no ID
                    continue;

                builder.AddProduct(shopData.tabs[tabIndex].items[itemIndex].productId, ProductType.Consumable);
            }

        // "starter" is added whatever the shop data contains, because OnInitialized prices it for
        // the special offer.
        builder.AddProduct ("starter", ProductType.Consumable);
    }

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

	public void Buy(string productId)
	{
       // The id is stored before the availability checks and stays set even when the purchase
       // doesn't start.
       _processingId = productId;
       BuyProductID(productId);
	}

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            // An unknown id gives a null product, which leads to the "PRODUCT UNAVAILABLE" dialog.
            Product product = m_StoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase)
            {
				// This wait dialog stays up until ProcessPurchase hides it.
				QnHudController.Instance.ShowNotifyDialog("PLEASE WAIT", false);
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                QnHudController.Instance.ShowNotifyDialog("PRODUCT UNAVAILABLE", true, null);
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            QnHudController.Instance.ShowNotifyDialog("PURCHASING NOT INITIALIZED PROPERLY", true, null);
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restore only logs a message on every platform and contacts no store.
        Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }

    //  
    // -- UnityPurchasing -- 
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

		// Each product is matched by its store-specific id against the item productIds in every
		// tab. Within a tab the search stops at the first match, but it continues in the remaining
		// tabs.
		foreach (var product in m_StoreController.products.all)
		{
			for (int i = 0; i < QnShop.Instance.shopData.tabs.Count; i++)
            {
                if (product.definition.storeSpecificId == "starter")
                {
                    // The starter product's price goes to the special-offer item rather than into
                    // shop data.
                    QnShop.Instance._specialOffer._qnShopItem.SetPrice(0, true ,product.metadata.localizedPriceString);
                }
                else
                {
                    for (int j = 0; j < QnShop.Instance.shopData.tabs[i].items.Count; j++)
                    {
                        if (QnShop.Instance.shopData.tabs[i].items[j].productId == string.Empty) // Dummy product, no ID
                            continue;
                        
                        if (QnShop.Instance.shopData.tabs[i].items[j].productId == product.definition.storeSpecificId)
                        {
                            QnShop.Instance.shopData.tabs[i].items[j].priceString = product.metadata.localizedPriceString;
                            break;
                        }
                    }
                }
			}
		}
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
		// A localized failure message replaces any dialog shown while waiting.
		QnHudController.Instance.ShowNotifyDialog(QnGame.Instance.GetLocalText("purchase_unsuccessful"), true, null);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The wait dialog is hidden before the id check, so it also closes for unrecognized
        // products.
        QnHudController.Instance.HideNotifyDialog();

        // The comparison is ordinal and case-sensitive against the id recorded by Buy.
        if (String.Equals(args.purchasedProduct.definition.id, _processingId, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			// The shop item found by productId supplies the reward type, count and, when it has an
			// image, the sprite.
			QnShopItem shopItem = QnShop.Instance.GetShopItemByProductId (_processingId);
			
			if (shopItem) 
			{
				if (shopItem.image) {
					QnReward.Instance.SetRewardItem (shopItem.image.sprite, shopItem.type, shopItem.count);
				} else {
					QnReward.Instance.SetRewardItem( shopItem.type, shopItem.count);
				}
                // After the reward is granted, the shop is closed and the reward animation and
                // sound play.
                QnDailyReward.Instance.Award (shopItem.type, shopItem.count);
				QnShop.Instance.HideShop ();
				QnHudController.Instance.SetShopRewardAnimation ();
				QnHudController.Instance.ShowRewardAnimation (null);
				
				QnAudio.Instance.PlayEffect ("cha_ching", false, 0.1f, 1f, 1f);
			}
			else
			{
				Debug.LogError("couldnt find qnshoptiem with aid: " + _processingId);
			}
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Every branch returns Complete, so the store treats the transaction as finished even when
        // nothing was granted.
        return PurchaseProcessingResult.Complete;
    }
// End Of In-App-Purchasing
}
