/*
 * Runs the startup screen from the logo to the play and Facebook buttons. Start resets the loading
 * bar and starts a coroutine that waits out the splash logo, swaps the obb group for the menu
 * group and invokes FadeOutLogo. That starts InitGame, which pre-initialises the game, sets up the
 * HUD and Facebook, and then finishes init or offers a retry. OnInitComplete starts the music and
 * a chain of timed Invoke calls by method name (FadeInBlack, FadeOutBlack, FadeInButtons), so
 * renaming those methods breaks the chain. StartGame loads save globals and switches to the first
 * scene of a new game or to the main map.
 */
using UnityEngine;
using System.Collections;
using System;

public class SceneSplashScreen : MonoBehaviour
{
    public GameObject hudObject;
    public QnElement bglogo;
    public QnElement black;
    public QnElement btnPlay;
    public QnElement btnFacebook;
    public QnElement loading;
    public QnElement loading_bar;
    public QnElement loading_bar_holder;
    public QnElement try_again_btn;
    public QnElement pellaRaSplash;

    public GameObject obbGroup;
    public GameObject menuGroup;

    /// <summary>
    /// Shader property id for _FillX, set in Start; the loading bar's material crop is driven
    /// through it.
    /// </summary>
    private int CROP_X_ID;

    private int _assetsLoaded;
    private bool _showFacebookBtn = true;
    /// <summary>
    /// While true, Update treats clicks on obb_button as fetch requests; it is cleared once the
    /// logo wait ends.
    /// </summary>
    private bool _obbCheck = true;

    protected void Start()
    {
        CROP_X_ID = Shader.PropertyToID("_FillX");
        loading_bar._material.SetFloat(CROP_X_ID, 0f);
        try_again_btn.Hide(0f, true);

        StartInit();
    }

    private void Update()
    {
        if (_obbCheck && Input.GetMouseButtonUp(0))
        {
            // A 2D raycast from the click finds the object under the pointer, and only the one
            // named obb_button reacts.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);

            if (hit && hit.transform.name == "obb_button")
            {
                OnObbButtonPointerUp();
            }
        }
    }

    private void ObbCheck()
    {
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {   
            GUI.Label(new Rect(10, 10, Screen.width - 10, 20), "External storage is not available!");
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
         
            // Continues to StartInit only when the main expansion file path is found; otherwise it
            // hides loading and black.
            if (mainPath != null)
            {
                StartInit();
            }
            else
            {
                loading.Hide(0f, true);
                black.Hide(0f, true);
            }
        }
    }

    private void StartInit()
    {
        StartCoroutine(this._WaitForPellaRaLogoToEnd());
    }

    private IEnumerator _WaitForPellaRaLogoToEnd()
    {
        // 2 s of logo, a 1 s fade, then 1 s more before the menu group replaces the obb group.
        yield return new WaitForSeconds(2);
        this.pellaRaSplash.FadeOut(1f, 0f, -1f, true);

        yield return new WaitForSeconds(1);
        this.obbGroup.SetActive(false);
        this.menuGroup.SetActive(true);

        this._obbCheck = false;
        // Clears _showFacebookBtn, which FadeInButtons checks.
        this.HideFacebookBtn();

        this.HideFacebookBtn();
        this.Invoke("FadeOutLogo", 0.1f);
    }

    private IEnumerator InitGame(float delay)
    {
        _assetsLoaded = 0;
        loading_bar._material.SetFloat(CROP_X_ID, 0f);
        yield return new WaitForSeconds(delay);

        // Pre-init must complete before the HUD singleton is initialised below.
        yield return QnGame.Instance.PreInit();

        TGlobalSingleton<QnHud>.Instance.Init(hudObject);
        hudObject.SetActive(true);
        TPlainSingleton<QnHudController>.Instance.HideMainMenuHUD();
        TPlainSingleton<QnHudController>.Instance.HideHOHUD();

        QnSocial.Instance.InitFacebook(HideFacebookBtn);


        // On interrupted asset loading, a Retry dialog is shown and the coroutine stops;
        // OnTryAgainBtnPointerUp runs InitGame again with no delay.
        if (QnGlobals.Instance.assetLoadingInterrupted)
        {
            TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog("Error downloading data. Please check your internet connection and try again.", true, "Retry", OnTryAgainBtnPointerUp);
            yield break;
        }

        QnGame.Instance.Init();
        OnInitComplete();
    }

    private void OnTryAgainBtnPointerUp()
    {
        TPlainSingleton<QnHudController>.Instance.HideNotifyDialog();
        try_again_btn.Hide(0f, true);
        StartCoroutine( InitGame(0f) );
    }

    private void OnInitComplete()
    {
        TGlobalSingleton<QnAudio>.Instance.PlayMusic("menu", true, 0.5f);
        FadeInBlack();
    }

    private void UpdateAssetLoadingBar()
    {
        _assetsLoaded++;
        // Fill fraction is _assetsLoaded / (chapter1.Length + 5). Example: chapter1 of length 5
        // adds 0.1 per call, so the bar fills after 10 calls.
        loading_bar._material.SetFloat(CROP_X_ID, (1.0f / (QnGame.Instance.assetBundleManager.chapter1.Length + 5)) * _assetsLoaded );
    }

    private void FadeInBlack()
    {
        // Black fades in over 0.7 s, and FadeOutBlack is invoked after the same 0.7 s.
        black.FadeIn(0.7f, 1f);
        Invoke("FadeOutBlack", 0.7f);
    }

    public void HideFacebookBtn()
    {
        Debug.Log("Hide facebook button");
        _showFacebookBtn = false;
    }

    private void FadeOutLogo()
    {
        bglogo.Hide(0f, true);
        black.Hide(0f, true);

        StartCoroutine(InitGame(0.5f));
    }

    private void FadeOutBlackForLoading()
    {
        black.FadeOut(1f, 0f, -1f, true);
        StartCoroutine(InitGame(1.0f));
    }

    private void FadeOutBlack()
    {
        loading_bar_holder.Hide(0f, true);
        loading.Hide(0f, true);

        // Black fades out over 1 s, and the buttons fade in after that second.
        black.FadeOut(1f, 0f, -1f, true);
        Invoke("FadeInButtons", 1f);
    }

    private void FadeInButtons()
    {
        btnPlay.GroupFadeIn(0.3f);

        if (_showFacebookBtn)
        {
            btnFacebook.GroupFadeIn(0.3f);
        }
    }

    public void OnPlayButtonPointerUp()
    {
        StartGame();
    }

    public void OnObbButtonPointerUp()
    {
        GooglePlayDownloader.FetchOBB();
    }

    public void StartGame()
    {
        // Stops any running connection check, such as one started by the Facebook button.
        if (QnGame.Instance.IsCheckingConnection())
        {
            QnGame.Instance.StopConnectionCheck();
        }

        QnGame.Instance._saveManager.persistentSaveGame = true;
        // Reset to 0 before loading save globals, so a value still 0 afterwards marks a new game:
        // no save, or a save with chapter 0.
        QnGlobals.Instance.CurrentChapter = 0;

        if (QnGame.Instance._saveManager.SaveGameExists())
        {
            QnGame.Instance._saveManager.LoadGameGlobals();
        }

        if (QnGlobals.Instance.CurrentChapter == 0)
        {
            // Schedules a notification 86400 s (24 h) ahead with localised title and text.
            UTNotifications.Manager.Instance.ScheduleNotification(86400, QnGame.Instance.GetLocalText("notification_title"), QnGame.Instance.GetLocalText("notification_text_daily"), 2, null, "default", 0);

            int startingChapter = 0;
            if (QnGlobals.gameNum == "GAME_1")
            {
                startingChapter = 1;
            }
            else if (QnGlobals.gameNum == "GAME_2")
            {
                startingChapter = 8;
            }
            else if (QnGlobals.gameNum == "GAME_3")
            {
                startingChapter = 15;
            }

            QnGlobals.Instance.hoTutorialCompleted = false;
            QnGlobals.Instance.gameStartTime = DateTime.UtcNow;
            QnGlobals.Instance.keepLoadingShown = true;

            // A new game starts at its first chapter, and that chapter is also LastChapter; e.g.
            // GAME_2 opens scene 08_00_murder_investigation.
            QnGlobals.Instance.CurrentChapter = QnGlobals.Instance.LastChapter = startingChapter;

            if (startingChapter == 1)
            {
                QnGlobals.Instance.currentSceneName = "01_00_castle_map";
            }
            else if (startingChapter == 8)
            {
                QnGlobals.Instance.currentSceneName = "08_00_murder_investigation";
            }
            else if (startingChapter == 15)
            {
                QnGlobals.Instance.currentSceneName = "15_00_port";
            }
            // If gameNum matched none of the three games, currentSceneName keeps its previous
            // value and that scene is loaded.
            QnGame.Instance.SwitchScene(QnGlobals.Instance.currentSceneName);
        }
        else
        {
            QnGlobals.Instance.currentSceneName = QnGlobals.MAIN_MAP;
            QnGame.Instance.SwitchScene(QnGlobals.MAIN_MAP);
        }
    }

    public void OnButtonFacebookPointerUp()
    {
        // Ignored while a connection check is running; a connected device logs in with StartGame
        // as the callback, and an offline one sees the check_internet dialog.
        if (!QnGame.Instance.IsCheckingConnection())
        {
            QnGame.Instance.CheckInternetConnection((bool isConnected) => {
                    if (isConnected)
                    {
                        QnSocial.Instance.FacebookLogin(StartGame);
                    }
                    else
                    {
                        TPlainSingleton<QnHudController>.Instance.ShowNotifyDialog(QnGame.Instance.GetLocalText("check_internet"), true);
                    }
                });
        }
    }
}
