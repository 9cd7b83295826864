/*
 * Drives the in-game shop panel. It fills a fixed pool of item views from ShopData for the
 * selected tab and adds tab-specific extra entries such as energy, Facebook and special-offer
 * cards. In the Windows editor the entries show as a scrolling strip; elsewhere they show three at
 * a time with left and right page buttons. InitializeShop must run first, because it caches the
 * animated element and scroll content that ShowShop, SwitchItems and the paging methods use.
 * _pageItems is the shared list of entries in paging order: SwitchItems rebuilds it, and it
 * shrinks when a one-off reward entry is used.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Heyzap;

public class QnShop : TGlobalSingleton<QnShop>
{

    /// <summary>
    /// Holds the tab and item definitions; InitializeShop and SwitchItems index it by _selectedTab
    /// without a null check, so it must be assigned before either runs.
    /// </summary>
    public ShopData shopData;

    public QnElement _shop;

    public ScrollRect _itemsHolderHolder;
    public HorizontalLayoutGroup _shopHorizontalLayout;

    public GameObject _tabsHolder;

    /// <summary>
    /// Number of entries shown per page; ShowPage activates at most this many from _pageItems,
    /// starting at _selectedPage.
    /// </summary>
    private int _pageItemsNum = 3;

    private bool _isVisible = false;

    private QnElement _element;

    private Transform _itemsHolder;
    private int _selectedTab;
    private int _selectedPage;

    /// <summary>
    /// Entries in paging order for the current tab. Shop items are added first, then extra entries
    /// are appended or inserted at index 0, so inserted ones appear ahead of the shop items.
    /// </summary>
    public List<QnElement> _pageItems;

    public QnElement _leftPageButton;
    public QnElement _rightPageButton;

    public QnElement[] _shopTabs;

    public QnElement[] _shopItems;

    public QnElement _energyCountdown;
    public QnElement _energyCountdownText;
    public QnElement _energyExtend;
    public QnElement _energyExtendDailyClaimHolder;
    public QnElement _energyExtendTwo;
    public QnElement _energyExtendTwoSmallText;
    public QnElement _energyExtendTwoBigText;
    public QnElement _energyCooldown;

    public QnElement _specialOffer;
    public QnElement _specialOfferTimer;

    public QnElement _facebookFollowBg;
    public QnElement _facebookFollowBgButton;
    public QnElement _facebookFollowBgButtonText;
    public QnElement _facebookFollowGame;
    public QnElement _facebookFollowGameButton;
    public QnElement _facebookFollowGameButtonText;
    public QnElement _facebookInviteFriends;

    public QnElement _rateUsHolder;
    public QnElement _rateUsText;
    public QnElement _rateUsButton;

    public QnElement _watchVideoButton;

    private RectTransform _scrollArea;

    private bool _initialized = false;

    /// <summary>
    /// On a completed rewarded video this grants 20 energy, plays the reward animation, drops the
    /// video entry from the shop and saves. Being a field initializer, it reaches the shop through
    /// the singleton rather than through this.
    /// </summary>
    HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) {
        if (adState.Equals("incentivized_result_complete"))
        {
            TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.ENERGY, 20);
            TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);
            TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.ENERGY, 20);
            TGlobalSingleton<QnShop>.Instance.WatchedVideo();
            TGlobalSingleton<QnGame>.Instance._saveManager.SaveGameGlobals();
        }
        if (adState.Equals("incentivized_result_incomplete"))
        {
        }
    };

    public void InitializeShop()
    {
        // Guarded so that repeated calls do not rebuild the tabs or reset the selected tab.
        if (!_initialized)
        {
            _initialized = true;

            _element = _shop;

            // The scroll view's first child is the content whose width SwitchItems sets.
            _itemsHolder = _itemsHolderHolder.transform.GetChild(0);
            _scrollArea = _itemsHolder.GetComponent<RectTransform>();

            // Tab views beyond the number of data tabs are hidden; for example, four tab children
            // and three data tabs hide the fourth.
            for (int i = 0; i < _tabsHolder.transform.childCount; i++)
            {
                if (i >= shopData.tabs.Count)
                {
                    _tabsHolder.transform.GetChild(i).gameObject.SetActive(false);
                } else
                {
                    _tabsHolder.transform.GetChild(i).GetComponent<QnShopTab>().SetTitle(shopData.tabs[i].name);
                }
            }

            _selectedTab = 0;
            SwitchItems();
        }
    }

    public bool IsShopVisible()
    {
        return _isVisible;
    }

    public void UpdateEnergyCountdown(string val)
    {
        if (_energyCountdown && _energyCountdown.gameObject.activeInHierarchy)
        {
            _energyCountdownText._textMeshProUgui.text = val;
        }
    }

    public void UpdateSpecialOfferCountdown(string val)
    {
        if (_specialOffer != null && _specialOffer.gameObject != null)
        {
            if (_specialOffer.gameObject.activeInHierarchy)
            {
                _specialOfferTimer._textMeshProUgui.text = val;
            }
        }
    }

    public void ShowShop()
    {
        ShowShop(_selectedTab);
    }

    public void ShowShop(int tab)
    {
        TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_in", false, 0.1f);
        // Tab 2 needs the purchasing service; until it is initialized a shop-closed notice is
        // shown instead, after the sound has already played.
        if (tab == 2 && !TGlobalSingleton<QnPurchasing>.Instance.IsInitialized())
        {
            TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("shop_closed"), true);
        }
        else
        {
            // When the shop is already visible nothing else changes, so calling this with another
            // tab while the shop is open does not switch tabs; SwitchTab handles that.
            if (!_isVisible)
            {
                _element.Animate(1, 1f, float.NegativeInfinity);
                _itemsHolderHolder.horizontalNormalizedPosition = 0f;
                _selectedTab = tab;
                SwitchItems();
                _isVisible = true;

                // The chosen tab is disabled so it cannot be pressed again, and its glow marks it
                // as selected; the other tabs are re-enabled and unlit.
                for (int i = 0; i < _shopTabs.Length; i++)
                {
                    if (i == tab)
                    {
                        _shopTabs[i]._qnShopTab.Disable();
                        _shopTabs[i]._qnShopTab.glow.Show();
                    }
                    else
                    {
                        _shopTabs[i]._qnShopTab.Enable();
                        _shopTabs[i]._qnShopTab.glow.Hide(0f, true);
                    }
                }
            }
        }
    }

    public void HideShop()
    {
        if (_isVisible)
        {
            TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_out", false, 0.1f);
            // Animation 2 is the hide counterpart of animation 1 in ShowShop.
            _element.Animate(2, 1f, float.NegativeInfinity);
            _isVisible = false;
        }
    }

    /// <summary>
    /// Adds energy-tab entries to _pageItems and returns how many extra entries it counted, which
    /// SwitchItems adds to the data item count.
    /// </summary>
    public int ShowEnergyItems()
    {
        int itemCount = 0;

        if (TPlainSingleton<QnHudController>.Instance.EnergyTimerActive)
        {
            itemCount++;
            _energyCountdown.Activate();
            _pageItems.Add(_energyCountdown);

            UpdateEnergyCountdown(TPlainSingleton<QnHudController>.Instance._time.text);
        } else
        {
            _energyCountdown.Deactivate();
        }

        // The invite entry reappears 24 hours after the last completed invite, which
        // QnSocial.Invite records; for example, an invite 23.5 hours ago keeps it hidden.
        if ((DateTime.Now - TGlobalSingleton<QnGlobals>.Instance.LastInvite).TotalHours >= 24)
        {
            _facebookInviteFriends.Activate();
            _pageItems.Insert(0, _facebookInviteFriends);
            itemCount++;
        } else
        {
            _facebookInviteFriends.Deactivate();
        }

        // Extend entries show only while max energy is 75 or less. In that case one is counted for
        // _energyExtendTwo, and one more for _energyExtend when the last daily reward index is
        // above zero.
        if (TPlainSingleton<QnHudController>.Instance.MaxEnergy > 75)
        {
            _energyExtendDailyClaimHolder.Deactivate();
            _energyExtend.Deactivate();
            _energyExtendTwo.Deactivate();
        }
        else
        {
            itemCount++;

            if (TGlobalSingleton<QnGlobals>.Instance.LastDailyRewardIndex > 0)
            {
                itemCount++;

                _energyExtend.Activate();
                _pageItems.Add(_energyExtend);
            }
            else
            {
                _energyExtend.Deactivate();
            }

            _energyExtendTwo.Activate();
            _pageItems.Add(_energyExtendTwo);

            _energyExtendDailyClaimHolder.Deactivate();
        }
        // The rate entry is counted only if UpdateRateButton activates it, and it is not added to
        // _pageItems.
        itemCount += UpdateRateButton();

        return itemCount;
    }

    public void HideEnergyItems()
    {
        _energyCountdown.Deactivate();
        _energyExtend.Deactivate();
        _energyExtendTwo.Deactivate();
        _energyCooldown.Deactivate();
        _facebookInviteFriends.Deactivate();
        _rateUsHolder.Deactivate();
        _watchVideoButton.Deactivate();
    }

    private int ShowHintItems()
    {
        int itemCount = 0;
        itemCount += UpdateFacebookButtons();
        return itemCount;
    }

    public int UpdateRateButton()
    {
        int itemCount = 0;
        bool hasExternalHistory = false;

        if (TGlobalSingleton<QnGlobals>.Instance.RateAppClaimed || !hasExternalHistory)
        {
            _rateUsHolder.Deactivate();
            _rateUsText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("claimed");
        }
        else
        {
            itemCount++;

            _rateUsHolder.Activate();

            _rateUsButton._event.Enable();
            _rateUsText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("rate_us");
        }

        return itemCount;
    }

    public void FollowClicked()
    {
        // Outside the Windows editor the used entry is removed from the paging list and paging
        // restarts at the first page. In the editor the strip scrolls, so only deactivating the
        // entry is needed.
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            _pageItems.Remove(_facebookFollowBg);
            InitPages();
            ShowPage();
        }

        _facebookFollowBg.Deactivate();
    }

    public void InviteFriendsClicked()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            // Called from QnSocial.Invite after a completed invite; it follows the same pattern as
            // FollowClicked.
            _pageItems.Remove(_facebookInviteFriends);
            InitPages();
            ShowPage();
        }

        _facebookInviteFriends.Deactivate();
    }

    public void WatchedVideo()
    {
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            // Called from the rewarded-ad listener once a video completes.
            _pageItems.Remove(_watchVideoButton);
            InitPages();
            ShowPage();
        }
        _watchVideoButton.Deactivate();
    }

    public void StarterPackBought()
    {
        _specialOffer.Deactivate();
        if (Application.platform != RuntimePlatform.WindowsEditor)
        {
            _pageItems.Remove(_specialOffer);
            InitPages();
            ShowPage();
        }
    }

    public int UpdateFacebookButtons()
    {
        int itemCount = 0;

        if (TGlobalSingleton<QnGlobals>.Instance.FacebookBgFollowClaimed())
        {
            _facebookFollowBg.Deactivate();
        } else
        {
            itemCount++;

            _facebookFollowBg.Activate();
            _facebookFollowBgButton._event.Enable();
            _facebookFollowBgButtonText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("follow_us");

            // Inserted at index 0 so the follow entry appears before the shop items on the first
            // page.
            _pageItems.Insert(0, _facebookFollowBg);
        }

        _facebookFollowGame.Deactivate();

        return itemCount;
    }

    private void HideHintItems()
    {
        _facebookFollowBg.Deactivate();
        _facebookFollowGame.Deactivate();
    }

    /// <summary>
    /// Returns null only when shopData is unset; an out-of-range tab or item index throws.
    /// </summary>
    public ShopData.ShopItem GetShopItem(int tab, int item)
    {
        if (shopData != null)
        {
            return shopData.tabs[tab].items[item];
        }

        return null;
    }

    public void SwitchItems()
    {
        // Cleared first so that entries from the previous tab cannot linger in the paging list.
        _pageItems.Clear();

        // Item views beyond the tab's data count are hidden; for example, six views and four data
        // items show views 0 to 3.
        for (int i = 0; i < _shopItems.Length; i++)
        {
            if (i >= shopData.tabs[_selectedTab].items.Count)
            {
                _shopItems[i].gameObject.SetActive(false);
            } else
            {
                _shopItems[i].gameObject.SetActive(true);
                _pageItems.Add(_shopItems[i]);
                _shopItems[i]._qnShopItem.SetShopItem(shopData.tabs[_selectedTab].items[i]);
            }
        }

        int itemCount = shopData.tabs[_selectedTab].items.Count;
        // Tab 1 holds energy entries, tab 0 Facebook follow entries, and any other tab the special
        // offer. Each branch hides the other kinds first, so only its own extra entries stay
        // active.
        if (_selectedTab == 1)
        {
            HideCashItems();
            HideHintItems();
            itemCount += ShowEnergyItems();
        }
        else if (_selectedTab == 0)
        {
            HideCashItems();
            HideEnergyItems();
            itemCount += ShowHintItems();
        } else
        {
            HideHintItems();
            HideEnergyItems();
            itemCount += ShowCashItems();
        }

        float scrollAreaWidth;

        // In the Windows editor the shop scrolls: the page buttons are hidden and the content
        // width grows with the entry count, so 5 entries give 5 × 3.6 = 18. Elsewhere paging is
        // used with a fixed width of 15.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            _leftPageButton.Deactivate();
            _rightPageButton.Deactivate();

            _shopHorizontalLayout.spacing = -2f;

            scrollAreaWidth = itemCount * 3.6f;
        }
        else
        {
            InitPages();
            ShowPage();
            scrollAreaWidth = 15f;

            _shopHorizontalLayout.spacing = -5f;
            _shopHorizontalLayout.padding.left = 0;
        }
        _scrollArea.sizeDelta = new Vector2(scrollAreaWidth, _scrollArea.sizeDelta.y);

        // Resetting the scroll to the left edge keeps a new tab from opening partway along the
        // strip.
        _itemsHolderHolder.horizontalNormalizedPosition = 0f;
    }

    private void InitPages()
    {
        // Disabling the ScrollRect stops drag scrolling, so the page buttons are the only way to
        // move.
        _itemsHolderHolder.enabled = false;
        _selectedPage = 0;
    }

    /// <summary>
    /// Shows the slice of _pageItems that starts at _selectedPage; both buttons are activated first
    /// and then hidden at the ends. With 5 entries and 3 per page, page 0 shows entries 0–2 and
    /// hides the left button, and page 2 shows entries 2–4 and hides the right button.
    /// </summary>
    private void ShowPage()
    {
        _leftPageButton.Activate();
        _leftPageButton.RestartAnimation();
        _rightPageButton.Activate();
        _rightPageButton.RestartAnimation();

        // Every entry is hidden first so that only the current slice remains visible.
        for (int i = 0; i < _pageItems.Count; i++)
        {
            _pageItems[i].Deactivate();
        }

        for (int i = 0; i < _pageItemsNum; i++)
        {
            if (_selectedPage + i >= _pageItems.Count)
            {
                break;
            }
            _pageItems[_selectedPage + i].Activate();
        }

        if (_selectedPage == 0)
        {
            _leftPageButton.Deactivate();
        }
        // With fewer entries than a page, Count minus 3 is negative, so the right button is hidden
        // at page 0; for example, 2 entries give -1.
        if (_selectedPage >= _pageItems.Count - _pageItemsNum)
        {
            _rightPageButton.Deactivate();
        }
    }

    public void LeftPage()
    {
        if (_selectedPage > 0)
        {
            _selectedPage--;
            ShowPage();
        }
    }
     
    public void RightPage()
    {
        // Paging moves by one entry, not a whole page, and the last start index is Count minus
        // _pageItemsNum.
        if (_selectedPage < _pageItems.Count - _pageItemsNum)
        {
            _selectedPage++;
            ShowPage();
        }
    }

    public int ShowCashItems()
    {
        int itemCount = 0;

        Debug.Log("Offer Active: " + TGlobalSingleton<QnGlobals>.Instance.SpecialOfferActive + "  Time Started: " + TGlobalSingleton<QnGlobals>.Instance.SpecialOfferTimerStarted);
        // The offer card shows only while the offer is active and its timer has started.
        // UpdateSpecialOfferTime refreshes its countdown before the card is inserted at the front.
        if (TGlobalSingleton<QnGlobals>.Instance.SpecialOfferActive && TGlobalSingleton<QnGlobals>.Instance.SpecialOfferTimerStarted)
        {
            itemCount++;

            _specialOffer.Activate();
            TGlobalSingleton<QnGlobals>.Instance.UpdateSpecialOfferTime();
            _pageItems.Insert(0, _specialOffer);
        }

        return itemCount;
    }

    public void HideCashItems()
    {
        _specialOffer.Deactivate();
    }

    public void SwitchTab(int tabId)
    {
        // Tab 2 is refused while purchasing is not initialized. Its tab view was already disabled
        // and lit on pointer-up, so it is re-enabled and unlit here.
        if (tabId == 2 && !TGlobalSingleton<QnPurchasing>.Instance.IsInitialized())
        {
            _shopTabs[2]._qnShopTab.Enable();
            _shopTabs[2]._qnShopTab.glow.Hide(0f, true);
            TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("shop_closed"), true);
        }
        else
        {
            for (int i = 0; i < _shopTabs.Length; i++)
            {
                if (i != tabId)
                {
                    _shopTabs[i]._qnShopTab.Enable();
                    _shopTabs[i]._qnShopTab.glow.Hide(0f, true);
                }
            }

            // Input is blocked while the out animation (3) plays, and FadeInAgain refills the
            // items and plays the in animation (4) after 0.5 seconds. Invoke looks the method up
            // by name, so renaming FadeInAgain breaks the tab switch.
            TGlobalSingleton<QnGame>.Instance.DisableInputFor(1f);
            _element.Animate(3, 1.3f, float.NegativeInfinity);
            _selectedTab = tabId;
            Invoke("FadeInAgain", 0.5f);
        }
    }

    public void FadeInAgain()
    {
        HideEnergyItems();
        SwitchItems();
        TGlobalSingleton<QnGame>.Instance.DisableInputFor(0.4f);
        _element.Animate(4, 1.3f, float.NegativeInfinity);
    }

    public QnShopItem GetShopItemByProductId(string id)
    {
        // The "starter" product maps to the special offer card. Other ids are matched against the
        // pooled item views, and null is returned when none matches.
        if (id == "starter")
        {
            return _specialOffer._qnShopItem;
        }

        for (int i = 0; i < _shopItems.Length; i++)
        {
            if (_shopItems[i]._qnShopItem.ProductId == id)
            {
                return _shopItems[i]._qnShopItem;
            }
        }
        return null;
    }

    public void WatchVideo()
    {
        // Nothing happens when no rewarded ad is available. The listener is set before Show so
        // that the result reaches it.
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.SetDisplayListener(listener);
            HZIncentivizedAd.Show();
        }
    }
}
