/*
 * Wraps the Facebook SDK for the game: initialization, login, sharing, friend invites and a
 * page-like check, plus a local record of unlocked achievements. Each async request stores its
 * caller's callback in a field that the SDK result handler later runs, so a second request made
 * before the first returns replaces the earlier callback. A completed invite also updates the shop
 * and grants energy.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class QnSocial : TGlobalSingleton<QnSocial>
{
    private List<string> _fbPermissions = new List<string>();

    private Action _loginCallback;
    private Action _initCallback;

    private Action _shareCallback;
    private Action<bool> _userLikeCallback;

    public bool IsFacebookLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    private void SetupPermissions()
    {
    }

    public bool IsGooglePlayServicesLoggedIn()
    {
        return Social.localUser.authenticated;
    }

    public void InitFacebook(Action initCallback = null)
    {
        // On first use the callback is kept for InitCallback. Once the SDK is initialized, later
        // calls only activate the app and fetch the app link, and the given callback is not run.
        if (!FB.IsInitialized)
        {
            SetupPermissions();
            _initCallback = initCallback;
            FB.Init(InitCallback, null);
        }
        else
        {
            FB.ActivateApp();
            FB.GetAppLink(DeepLinkCallback);
        }
    }

    #region DeepLinks

    void DeepLinkCallback(IAppLinkResult res)
    {
        Debug.Log(res.Url);
    }

    #endregion

    #region Login / Logout

    public void FacebookLogin(Action loginCallback)
    {
        _loginCallback = loginCallback;

        if (!FB.IsLoggedIn)
        {
            // Requests the read permissions in _fbPermissions; the stored callback runs only if
            // the user ends up logged in.
            FB.LogInWithReadPermissions(_fbPermissions, OnFacebookLoginCallback);
        }
        else
        {
            if (_loginCallback != null)
            {
                _loginCallback();
            }
        }
    }

    void OnFacebookLoginCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            if (_loginCallback != null)
            {
                _loginCallback();
            }
        }
    }

    void InitCallback()
    {
        // The init callback runs only when the user is already logged in after initialization;
        // otherwise it stays stored but is not called.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            if (FB.IsLoggedIn)
            {
                if(_initCallback != null)
                {
                    _initCallback();
                }
            }
        }
    }

    #endregion

    #region Like Page

    public void CheckUserLike(string pageId, Action<bool> callback)
    {
        _userLikeCallback = callback;
        FB.API("/me/likes/" + pageId, HttpMethod.GET, CheckUserLikeCallback);
    }

    void CheckUserLikeCallback(IGraphResult result)
    {
        _userLikeCallback(true);
    }

    public void LikePage(string pageId)
    {
        Application.OpenURL("https://www.facebook.com/" + pageId);
    }

    #endregion
    
    #region Share

    public void Share(Uri link, string title, string desc, Uri photo, Action shareCallback)
    {
        // Checks the connection first. The callback is stored only when sharing actually starts;
        // otherwise a notice is shown.
        TGlobalSingleton<QnGame>.Instance.CheckInternetConnection((isConnected) => {
            if (isConnected)
            {
                _shareCallback = shareCallback;
                FB.ShareLink(link, title, desc, photo, OnShareResult);
            }
            else
            {
                TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"), true);
            }
        });
    }

    void OnShareResult(IShareResult result)
    {
        // The callback runs for any result that is neither cancelled nor errored, with or without
        // a post id. It is cleared afterwards so a later result cannot run it again.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
            if (_shareCallback != null)
            {
                _shareCallback();
            }
        }
        else
        {
            if (_shareCallback != null)
            {
                _shareCallback();
            }
        }
        _shareCallback = null;
    }
    #endregion

    #region Invite Friends

    public void Invite()
    {
        TGlobalSingleton<QnGame>.Instance.CheckInternetConnection((isConnected) => {
            if (isConnected)
            {
                FB.AppRequest(
                    "Hey! Try this new awesome game.",
                    null, null, null, null, null, null,
                    delegate (IAppRequestResult result) {
                        // A completed invite restarts the 24-hour wait the shop uses for its
                        // invite entry and removes that entry. It also grants 50 energy and hides
                        // the free gift button.
                        if (!result.Cancelled)
                        {
                            TGlobalSingleton<QnGlobals>.Instance.LastInvite = DateTime.Now;
                            TGlobalSingleton<QnShop>.Instance.InviteFriendsClicked();

                            TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.ENERGY, 50);
                            TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation(null);

                            TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.ENERGY, 50);

                            TPlainSingleton<QnHudController>.Instance._freeGiftButton.Hide(0f, true);
                        }
                    });
            }
        });
    }
    #endregion

    #region Achievements

    public void Logout()
    {
        FB.LogOut();
        // The success notice is shown right after logout is requested, without checking any
        // result.
        TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("success"), true);
    }

    public void UnlockAchievement(string id, float progress = 100)
    {
        // Each id is recorded once locally, and duplicates are ignored.
        if (!TGlobalSingleton<QnGlobals>.Instance.unlockedAchievements.Contains(id))
        {
            TGlobalSingleton<QnGlobals>.Instance.unlockedAchievements.Add(id);
        }
    }
    #endregion
}
