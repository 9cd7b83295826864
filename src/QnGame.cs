/*
 * Boots the game and then runs its scene switches. PreInit loads audio, the shared asset bundles,
 * chapter 1, save data, localization and the scene list. A switch runs SwitchScene →
 * ContinueSceneSwitch → ChangeScene/GoToLevel (save and record the target) → DelayedChange →
 * ShowLoading → LoadAsyncAndActivateScene, and SceneManager_sceneLoaded ends it by clearing the
 * transition and input locks. Scene names start with a two-digit chapter and a two-digit sub-scene
 * ("CC_SS..."); chapter "00" scenes load from the build and the rest from asset bundles. It also
 * saves on pause, focus loss and quit, serves localized strings and can check internet access.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class QnGame : TGlobalSingleton<QnGame>
{
    /// <summary>
    /// PreInit applies this as Application.targetFrameRate.
    /// </summary>
    private const int TARGET_FPS = 30;
    public const int MAX_STARS = 5;
    public const int COMBO_TIME = 3;
    public const int ITEM_SCORE = 10000;
    public const int MAGNET_TIME = 5;
    public const int MAX_COMBO = 6;
    public const int HINT_WOBBLE_TIME = 5;
    public const int MISSED_DAY_PRICE = 5;

    /// <summary>
    /// Set by GoToLevel, ContinueSceneSwitch and DisableInputFor, and cleared by the sceneLoaded
    /// handler or when the last timed request runs out outside a transition.
    /// </summary>
    public bool disabledInput = false;
    public bool skipVideo = false;
    public bool showLoadingText = false;
    /// <summary>
    /// Counts overlapping DisableInputFor calls, so input comes back only when the last of them
    /// expires.
    /// </summary>
    private int _numDisableInputRequests = 0;
    /// <summary>
    /// True from GoToLevel until the next scene finishes loading; IsLoading reports it, and saves
    /// on pause, focus loss and quit are skipped while it is set.
    /// </summary>
    private bool _transition = false;
    /// <summary>
    /// Handle of the running connectivity check, or null when none runs; it keeps a second check
    /// from starting.
    /// </summary>
    private Coroutine _checkConnectionRoutine;

    // bundles and resources
    public QnAssetBundleManager assetBundleManager;
    /// <summary>
    /// Smoothed frame time, updated in Update.
    /// </summary>
    private float _deltaTime = 0.0f;

    private Dictionary<string, string> _localizationEntries = new Dictionary<string, string>();
    /// <summary>
    /// Scene loads started with activation held back, keyed by scene name;
    /// LoadAsyncAndActivateScene releases and removes them.
    /// </summary>
    private Dictionary<string, AsyncOperation> _levelLoaders = new Dictionary<string, AsyncOperation>();

    /// <summary>
    /// Filled by LoadSceneList from a resource picked by game number; SetLastChapter reads the
    /// chapter prefix of each entry.
    /// </summary>
    public List<string> _scenes = new List<string>();

    private MonoBehaviour _currentSceneScript = null;
    public MonoBehaviour CurrentSceneScript { get { return _currentSceneScript; } }
    public string sceneName = string.Empty;

    // Save system
    public QnSaveManager _saveManager;
    public bool initialized = false;
    public bool paused;
    /// <summary>
    /// Set only after a PreInit run whose bundle loading was not interrupted, so an interrupted run
    /// can be repeated.
    /// </summary>
    private bool _preInit = false;

    public AssetBundle dialogs = null;
    public AssetBundle hoSearch = null;

    private AssetBundle fonts = null;
    private AssetBundle sceneBundle = null;
    private AssetBundle common = null;

    /// <summary>
    /// Five ascending score thresholds, one for each of MAX_STARS.
    /// </summary>
    public int[] _hoStarLevels = new int[]
    {
		500000, 750000, 1000000, 1750000, 3000000
	};

    /// <summary>
    /// Keyed by the name passed to RegisterScene, which matches each QnScene's name.
    /// </summary>
    public Dictionary<string, QnScene> _registeredScenes = new Dictionary<string, QnScene>();

    /// <summary>
    /// Target of the pending switch, set by ContinueSceneSwitch and read by ChangeScene.
    /// </summary>
    private string nextSceneName = string.Empty;

    /// <summary>
    /// Raised in ShowLoading just before the current scene script is dropped and the loading screen
    /// appears.
    /// </summary>
    public event OnSceneClosingCallback sceneClosingCallback;

    /// <summary>
    /// Picks the save folder. On Windows it is the user's Documents folder with backslashes turned
    /// into forward slashes, plus a subfolder chosen by gameNum (GAME_3, GAME_2, otherwise the
    /// first game's). The macOS player uses the same subfolders under persistentDataPath, and other
    /// platforms use persistentDataPath itself.
    /// </summary>
    private string GetInternalDataPath()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (QnGlobals.gameNum == "GAME_3")
            {
                return System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace(@"\", "/") + "/My Games/TorbeNex/Hidden Investigation 3 Who Did It";
            }
            if (QnGlobals.gameNum == "GAME_2")
            {
                return System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace(@"\", "/") + "/My Games/TorbeNex/Hidden Investigation 2 Who Did It";
            }
            else
            {
                return System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace(@"\","/") + "/My Games/TorbeNex/Hidden Investigation Who Did It";
            }
        } 
        else 
            if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (QnGlobals.gameNum == "GAME_3")
            {
                return (Application.persistentDataPath + "/My Games/TorbeNex/Hidden Investigation 3 Who Did It");
            }
            if (QnGlobals.gameNum == "GAME_2")
            {
                return (Application.persistentDataPath + "/My Games/TorbeNex/Hidden Investigation 2 Who Did It");
            }
            else
            {
                return (Application.persistentDataPath + "/My Games/TorbeNex/Hidden Investigation Who Did It");
            }
        }        
        return Application.persistentDataPath;
    }

    /// <summary>
    /// Runs the boot sequence once. If the bundle manager flags an interrupted load, _preInit stays
    /// false and a later call repeats it, skipping the shared bundles that already loaded.
    /// </summary>
    public IEnumerator PreInit()
    {
        if(!_preInit)
        {
            if(assetBundleManager == null)
            {
                assetBundleManager = this.gameObject.AddComponent<QnAssetBundleManager>();
            }

            sceneName = QnUtil.GetActiveSceneName();

            // An empty CurrentScene means no switch has happened yet, so the active scene becomes
            // both current and next.
            if(QnGlobals.CurrentScene == string.Empty)
            {
                QnGlobals.CurrentScene = sceneName;
                QnGlobals.NextScene = sceneName;
                _currentSceneScript = QnUtil.GetSceneClass(QnGlobals.CurrentScene);
            }

            QnGlobals.Instance.assetLoadingInterrupted = false;
            yield return QnAudio.Instance.Init();
            yield return LoadAssetBundles();

            // This preloads chapter 1. The following argument is the same cache version passed to
            // every bundle request.
            yield return assetBundleManager.PreloadChapter(1, 3);

            // The rest runs only after every bundle above arrived. LoadLocalization reads
            // appSettings.language, so it comes after LoadAppGlobals and uses whatever language
            // that call leaves there.
            if (!QnGlobals.Instance.assetLoadingInterrupted)
            {
                _preInit = true;

                DOTween.Init(null, null, null);
                _saveManager = new QnSaveManager(GetInternalDataPath());
                QnGlobals.Instance.Init();
                _saveManager.LoadAppGlobals();

                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                Application.targetFrameRate = TARGET_FPS;

                LoadLocalization();
                LoadSceneList();
                UTNotifications.Manager.Instance.Initialize(false, 0, false);
            }
        }
    }

    /// <summary>
    /// Loads the common, dialogs and fonts bundles in turn, each only if not already held, and
    /// nudges the current scene's loading bar after each step. CurrentSceneScript must be set
    /// before this runs.
    /// </summary>
    private IEnumerator LoadAssetBundles()
    {
        // wait for cache system to be initialized
        while(!Caching.ready)
        {
            yield return null;
        }

        if(common == null)
        {
            yield return StartCoroutine(assetBundleManager.GetAssetBundle("common", delegate(AssetBundle bundle) { common = bundle; }, 3));
        }
        CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");

        if(dialogs == null)
        {
            yield return StartCoroutine(assetBundleManager.GetAssetBundle("dialogs", delegate(AssetBundle bundle) { dialogs = bundle; }, 3));
        }
        CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");

        if(fonts == null)
        {
            yield return StartCoroutine(assetBundleManager.GetAssetBundle("fonts", delegate(AssetBundle bundle) { fonts = bundle; }, 3));
        }
        CurrentSceneScript.SendMessage("UpdateAssetLoadingBar");
    }

    /// <summary>
    /// Runs once; the sceneLoaded subscription made here is what ends each scene switch.
    /// </summary>
    public void Init()
    {
        if (!initialized)
        {
            initialized = true;

            QnHud.Instance.Init(null);

            PreInit();

            QnGlobals.Instance.LastChapterInBuild = 20;
            QnGlobals.Instance.Init();
            QnAudio.Instance.LoadGlobalSounds();
            QnShop.Instance.InitializeShop();
            QnPurchasing.Instance.InitializePurchasing();
            InitHeyzap();

            SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        }
    }

    private void InitHeyzap() 
    {
        Heyzap.HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
        Heyzap.HZIncentivizedAd.Fetch();
    }
    public bool IsLoading()
    {
        return _transition;
    }

    /// <summary>
    /// Sets the last chapter to the largest two-digit prefix among the scene names, so "12_00_x"
    /// and "07_03_y" give 12. An empty list gives 0, and any name not starting with two digits
    /// makes int.Parse throw.
    /// </summary>
    void SetLastChapter()
    {
        int max = 0;
        int curr = 0;
        for (int i = 0; i < _scenes.Count; i++)
        {
            curr = int.Parse(_scenes[i].Substring(0, 2));
            if (curr > max)
            {
                max = curr;
            }
        }
        QnGlobals.Instance.LastChapterInBuild = max;
    }
    #region Connectivity
    const bool allowCarrierDataNetwork = false;
    const string pingAddress = "https://pingler.com";
    const float waitingTime = 5.0f;

    public bool internetConnectBool;
    WWW pingWww;
    float pingStartTime;

    /// <summary>
    /// True while a check started by CheckInternetConnection is still running.
    /// </summary>
    public bool IsCheckingConnection()
    {
        return _checkConnectionRoutine != null;
    }

    /// <summary>
    /// Starts a check only if none is running; a second call during a check is ignored and its
    /// callback is never called.
    /// </summary>
    public void CheckInternetConnection(Action<bool> action)
    {
        if (!IsCheckingConnection())
        {
            _checkConnectionRoutine = StartCoroutine(CheckInternetConnectionRoutine(action));
        }
    }

    /// <summary>
    /// Shows a wait dialog and fails at once when the device reports no network, counting carrier
    /// data as possibly online. Otherwise it requests pingAddress, polling every 0.01 s, and gives
    /// up after waitingTime (5 s). The callback gets true only if the request finished in time
    /// without an error.
    /// </summary>
    IEnumerator CheckInternetConnectionRoutine(Action<bool> action)
    {
        QnHudController.Instance.ShowNotifyDialog(GetLocalText("please_wait"), false, null, null);
        bool internetPossiblyAvailable;
        switch (Application.internetReachability)
        {
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                internetPossiblyAvailable = true;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                internetPossiblyAvailable = true;
                break;
            default:
                internetPossiblyAvailable = false;
                break;
        }

        if (!internetPossiblyAvailable)
        {
            QnHudController.Instance.HideNotifyDialog();
            action(false);
            // The handle is cleared on every way out, so IsCheckingConnection lets new checks
            // start again; here a frame later, once StartCoroutine has returned and stored it.
            yield return null;
            _checkConnectionRoutine = null;
            yield break;
        }

        pingWww = new WWW(pingAddress);
        pingStartTime = Time.time;

        bool available = true;

        while (pingWww.isDone == false)
        {    
            if (Time.time - pingStartTime > waitingTime)
            {
                available = false;
                break;
            }
            yield return new WaitForSeconds(0.01f);
         }
        QnHudController.Instance.HideNotifyDialog();

        if (available && string.IsNullOrEmpty(pingWww.error))
        {
            action(true);
        }
        else
        {
            action(false);
        }

        pingWww = null;
        _checkConnectionRoutine = null;
    }

    /// <summary>
    /// Stops a running check without calling its callback, which frees IsCheckingConnection for a
    /// new check.
    /// </summary>
    public void StopConnectionCheck()
    {
        if (_checkConnectionRoutine != null)
        {
            StopCoroutine(_checkConnectionRoutine);
            _checkConnectionRoutine = null;
        }
    }

    #endregion

    /// <summary>
    /// Runs after every scene load. It resets the input and transition state and takes the new
    /// scene's main script. When QnGlobals has no target scene yet, the active scene is recorded
    /// and registered. Otherwise the scene is registered and the save manager loads the game.
    /// </summary>
    void SceneManager_sceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        sceneName = QnUtil.GetActiveSceneName();
        QnGlobals.CurrentScene = sceneName;
        disabledInput = false;
        _numDisableInputRequests = 0;
        _transition = false;
        _currentSceneScript = QnUtil.GetMainSceneClass();

        QnHudController.Instance.HidePortal();

        if (TGlobalSingleton<QnGlobals>.Instance.currentSceneName == null)
        {
            if (TGlobalSingleton<QnGlobals>.Instance.currentSceneName == null)
            {
                TGlobalSingleton<QnGlobals>.Instance.currentSceneName = string.Empty;
            }

            if (TGlobalSingleton<QnGlobals>.Instance.currentSceneName != string.Empty)
            {
                RegisterScene(TGlobalSingleton<QnGlobals>.Instance.currentSceneName);
                SceneManager.LoadScene(TGlobalSingleton<QnGlobals>.Instance.currentSceneName);
            }
            else
            {
                TGlobalSingleton<QnGlobals>.Instance.currentSceneName = sceneName;
                RegisterScene(TGlobalSingleton<QnGlobals>.Instance.currentSceneName);
            }
        }
        else
        {
            RegisterScene(sceneName);
            LoadCurrentScene();
        }
    }

    /// <summary>
    /// Defaults to the first game's list when gameNum matches none of the three cases.
    /// </summary>
    void LoadSceneList()
    {

        string gameScene = "GameScenes1";
        if (QnGlobals.gameNum == "GAME_1")
        {
            gameScene = "GameScenes1";
        }
        else if (QnGlobals.gameNum == "GAME_2")
        {
            gameScene = "GameScenes2";
        }
        else if (QnGlobals.gameNum == "GAME_3")
        {
            gameScene = "GameScenes3";
        }

        GameScenes gameScenes  = Resources.Load<GameScenes>(gameScene);

        _scenes = gameScenes.scenes;
    }

    void Start()
    {
    }

    /// <summary>
    /// True for a chapter hub such as "05_00_..." (chapter not 00, sub-scene 00) or for the main
    /// map. "05_02_..." and "00_00_dialog" give false. Names shorter than five characters throw
    /// here.
    /// </summary>
    private bool ShouldSaveScene()
    {
        return (sceneName.Substring(0, 2) != "00" && sceneName.Substring(3, 2) == "00") || sceneName == QnGlobals.MAIN_MAP;
    }

    /// <summary>
    /// Skips saving when a pause or focus loss has already saved since the last resume.
    /// </summary>
    public void OnApplicationQuit()
    {
        if (!savedOnPause && _saveManager != null && _saveManager.persistentSaveGame && !IsLoading())
        {
            if (ShouldSaveScene())
            {
                _saveManager.SaveCurrentScene();
            }
            _saveManager.SaveGameGlobals();
            _saveManager.SaveAppGlobals();
        }
    }

    /// <summary>
    /// On pause it saves the current scene (hubs and the main map only) and the globals, and sets
    /// savedOnPause so quitting does not save again. On resume it reloads the game globals. Either
    /// way it passes the pause state on to QnUtil.PauseGame.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (_saveManager != null && _saveManager.persistentSaveGame && !IsLoading())
            {
                if (ShouldSaveScene())
                {
                    _saveManager.SaveCurrentScene();
                }
                _saveManager.SaveGameGlobals();
                _saveManager.SaveAppGlobals();
                savedOnPause = true;
            }
        }
        else
        {
            savedOnPause = false;
            if (_saveManager != null && _saveManager.persistentSaveGame && !IsLoading())
            {
                _saveManager.LoadGameGlobals();
            }
        }

        paused = pauseStatus;
        QnUtil.PauseGame(paused);
    }

    /// <summary>
    /// Set when a pause or focus loss saved, cleared on resume; OnApplicationQuit reads it.
    /// </summary>
    private bool savedOnPause = false;

    /// <summary>
    /// Mirrors OnApplicationPause: losing focus saves and pauses, and regaining it reloads the game
    /// globals and unpauses.
    /// </summary>
    public void OnApplicationFocus(bool focusState)
    {
        if (!focusState)
        {
            if (_saveManager != null && _saveManager.persistentSaveGame && !IsLoading())
            {
                if (ShouldSaveScene())
                {
                    _saveManager.SaveCurrentScene();
                }
                _saveManager.SaveGameGlobals();
                _saveManager.SaveAppGlobals();
                savedOnPause = true;
            }
        }
        else
        {
            savedOnPause = false;
            if (_saveManager != null && _saveManager.persistentSaveGame && !IsLoading())
            {
                _saveManager.LoadGameGlobals();
            }
        }
        paused = !focusState;
        QnUtil.PauseGame(!focusState);
    }

    void LoadCurrentScene()
    {
        _saveManager.LoadGame();
    }


    public string GetProfileName()
    {
        return _saveManager.profileName;
    }

    /// <summary>
    /// Returns the existing QnScene for the name, so a name is never added twice.
    /// </summary>
    public QnScene RegisterScene(string sceneName)
    {
        QnScene scene = GetSceneByName(sceneName);
        if (scene != null)
        {
            return scene;
        }
        scene = new QnScene(sceneName);
        _registeredScenes.Add(sceneName, scene);
        return scene;
    }

    /// <summary>
    /// Linear search over the values; returns null when no scene has that name.
    /// </summary>
    public QnScene GetSceneByName(string sceneName)
    {
        foreach (QnScene scene in _registeredScenes.Values)
        {
            if (scene.name == sceneName)
            {
                return scene;
            }
        }

        return null;
    }

    //Localization
    void LoadLocalization()
    {
        string localizationFileName = "_localization_" + QnGlobals.Instance.appSettings.language;
        TextAsset localizationFile = Resources.Load<TextAsset>(localizationFileName);
        if (!localizationFile)
        {
            localizationFile = Resources.Load<TextAsset>("_localization");
            if (!localizationFile)
            {
                Debug.LogError("[QnGame] No localization found");
                return;
            }
        }

        StringReader reader = new StringReader(localizationFile.text);

        _localizationEntries.Clear();

        string line = reader.ReadLine();
        while (line != null)
        {
            int tabPos = line.IndexOf("\t");
            if (tabPos < 0)
            {
                Debug.LogError("Localization error at line: " + line);
                line = reader.ReadLine();
                continue;
            }

            string key = line.Substring(0, tabPos);
            if (_localizationEntries.ContainsKey(key))
            {
                Debug.LogError("[QnGame] Duplicate localization key: " + key);
            }
            else
            {
                string value = string.Empty;

                // One quote on the line means the value spans several lines. Reading stops at a
                // line ending in a quote, which is then cut off, so `key<TAB>"One` followed by
                // `Two"` gives "One\nTwo".
                if (line.IndexOf("\"", StringComparison.Ordinal) == line.LastIndexOf("\"", StringComparison.Ordinal))
                {  // no closing quote, value continues on the following lines
                    value = line.Substring(line.IndexOf("\"", StringComparison.Ordinal) + 1);
                    string line2 = string.Empty;
                    do
                    {
                        line2 = reader.ReadLine();
                        value = value + "\n" + line2;
                    }
                    while (line2 != null && (line2.Length == 0 || line2[line2.Length - 1] != '"'));
                    value = value.Substring(0, value.Length - 1);
                }
                else
                {
                    // Keeps everything between the first and last quote, so inner quotes stay in
                    // the value.
                    value = line.Substring(line.IndexOf("\"", StringComparison.Ordinal) + 1, line.LastIndexOf("\"", StringComparison.Ordinal) - line.IndexOf("\"", StringComparison.Ordinal) - 1);
                }

                _localizationEntries.Add(key, value);
            }

            line = reader.ReadLine();
        }
    }

    /// <summary>
    /// After reloading the strings it refreshes the text and images of every active QnElement.
    /// </summary>
    public void ChangeLanguage(string lang)
    {
        QnGlobals.Instance.appSettings.language = lang;
        LoadLocalization();

        QnElement[] elements = FindObjectsOfType<QnElement>();
        for(int i = 0; i < elements.Length; i++)
        {
            elements[i].UpdateLocalText();
            elements[i].UpdateLocalImage();
        }
    }

    /// <summary>
    /// rawKey must be non-empty. A leading ':' scopes it to the current scene, so ":title" in scene
    /// "03_01_x" looks up "03_01_x:title".
    /// </summary>
    public bool HasLocalText(string rawKey)
    {

        string key = string.Empty;

        if (rawKey[0] == ':')
        {
            key = sceneName + rawKey;
        }
        else
        {
            key = rawKey;
        }

        if (_localizationEntries.ContainsKey(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same key rules as HasLocalText; a missing key is logged and gives null, which callers must
    /// handle.
    /// </summary>
    public string GetLocalText(string rawKey)
    {
        string key = string.Empty;

        if (rawKey[0] == ':')
        {
            key = sceneName + rawKey;
        }
        else
        {
            key = rawKey;
        }
        
        if (_localizationEntries.ContainsKey(key))
        {
            return _localizationEntries[key];
        }

        Debug.LogError("[QnGame] Unknown localization key: " + key);
        return null;
    }

    void Update()
    {
        // Exponential moving average with weight 0.1: from 0.033 with a 0.05 s frame it becomes
        // 0.033 + 0.0017 ≈ 0.0347.
        _deltaTime += (Time.deltaTime - _deltaTime) * 0.1f;

        // In the editors and the iPhone player, holding Right Shift runs time at 4x and Right Alt
        // at 0.3x; otherwise time returns to normal unless the game is paused.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.GetKey(KeyCode.RightShift))
            {
                Time.timeScale = 4f;
            }
            else if (Input.GetKey(KeyCode.RightAlt))
            {
                Time.timeScale = 0.3f;
            }
            else if (!paused)
            {
                Time.timeScale = 1f;
            }
        }
    }

    /// <summary>
    /// Adds a QnCamera to the main camera on first use; nothing happens when there is no main
    /// camera.
    /// </summary>
    public void CameraShake(float time, float strength = 1, float fadeoutTime = 0)
    {
        if (Camera.main)
        {
            QnCamera qcam = Camera.main.gameObject.GetComponent<QnCamera>();
            if (qcam == null)
            {
                qcam = Camera.main.gameObject.AddComponent<QnCamera>();
            }
            qcam.CameraShake(time, strength, fadeoutTime);
        }
    }

    /// <summary>
    /// Each call adds a request and schedules its release, so input stays off until the longest
    /// overlapping duration ends. Zero or negative durations do nothing.
    /// </summary>
    public void DisableInputFor(float duration)
    {
        if (duration <= 0)
        {
            return;
        }
        disabledInput = true;
        _numDisableInputRequests++;
        StartCoroutine(EnableInputAfter(duration));
    }

    IEnumerator EnableInputAfter(float duration)
    {
        yield return new WaitForSeconds(duration);
        _numDisableInputRequests--;

        // During a transition input stays off even when all timed requests have ended; the
        // sceneLoaded handler turns it back on.
        if (_numDisableInputRequests == 0 && !_transition)
        {
            disabledInput = false;
        }
        else if (_numDisableInputRequests < 0)
        {
            Debug.Log("WARNING: Excess EnableInputAfter() calls (?!)");
            _numDisableInputRequests = 0;
        }
    }

    /// <summary>
    /// Disables the main camera and enables every camera whose GameObject name equals cameraName;
    /// with no match nothing changes.
    /// </summary>
    public void SwitchCamera(string cameraName)
    {
        if (Camera.main)
        {
            foreach (Camera camera in FindObjectsOfType<Camera>())
            {
                if (camera.gameObject.name.CompareTo(cameraName) == 0)
                {
                    Camera.main.enabled = false;
                    camera.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Starts loading a level early with activation held back, so LoadAsyncAndActivateScene finds
    /// it pending and skips its own loading step. A repeat call for the same name does nothing.
    /// </summary>
    public void PrepareLevel(string levelName)
    {
        if (!_levelLoaders.ContainsKey(levelName))
        {
            if (_levelLoaders.Count > 1)
            {
                Debug.LogWarning("[QnGame] Loading asynchronously more than one level. Please test thoroughly.");
            }

            AsyncOperation async = SceneManager.LoadSceneAsync(levelName);
            _levelLoaders.Add(levelName, async);
            _levelLoaders[levelName].allowSceneActivation = false;
        }
    }

    /// <summary>
    /// Ignored while a transition runs, which makes a switch take effect once. With saveScene the
    /// current scene is saved before currentSceneName moves to the target, and the globals are
    /// saved after, so they already name the target.
    /// </summary>
    public void GoToLevel(string levelName, bool saveScene = true)
    {
        if (_transition)
        {
            return;
        }

        _transition = true;
        disabledInput = true;

        QnGlobals.LastScene = sceneName;

        if (saveScene)
        {
            _saveManager.SaveCurrentScene();

            TGlobalSingleton<QnGlobals>.Instance.currentSceneName = levelName;
            _saveManager.SaveGameGlobals();
        }
        else
        {
            TGlobalSingleton<QnGlobals>.Instance.currentSceneName = levelName;
        }
    }

    public void SwitchScene(string sceneName)
    {
        ContinueSceneSwitch(sceneName);
    }

    bool saveSceneOnTransition = false;
    /// <summary>
    /// Only a chapter hub ("CC_00" with CC not 00) or "00_01" is saved on leaving. Going from a hub
    /// to one of its sub-scenes sets the back portal to the hub. switchDelay is read twice, for the
    /// input lock and for the DelayedChange timer, and then reset, so a delay applies to one switch
    /// only. ChangeScene runs at once to save and record the target before the fade starts.
    /// </summary>
    void ContinueSceneSwitch(string sceneName)
    {
        disabledInput = true;
        if ((QnGlobals.CurrentScene.Substring(0, 2) != "00" && QnGlobals.CurrentScene.Substring(3, 2) == "00") ||
            (QnGlobals.CurrentScene.Substring(0, 2) == "00" && QnGlobals.CurrentScene.Substring(3, 2) == "01"))
        {
            saveSceneOnTransition = true;
        }
        else
        {
            saveSceneOnTransition = false;
        }

        nextSceneName = sceneName;
        QnGlobals.NextScene = nextSceneName;

        if (nextSceneName.Substring(0, 2) != "00" && nextSceneName.Substring(3, 2) != "00" &&
            QnGlobals.CurrentScene.Substring(0, 2) != "00" && QnGlobals.CurrentScene.Substring(3, 2) == "00")
        {
            QnHudController.Instance.SetBackPortal(QnGlobals.CurrentScene);
        }

        DisableInputFor(QnGlobals.Instance.switchDelay);
        Invoke("DelayedChange", QnGlobals.Instance.switchDelay);
        ChangeScene();
        QnGlobals.Instance.switchDelay = 0;
    }

    /// <summary>
    /// Fades to black for 0.5 s, then shows the loading screen when the fade is done.
    /// </summary>
    void DelayedChange()
    {
        QnHudController.Instance.FadeToBlack(0.5f);
        QnHudController.Instance.HideBlackBack();
        Invoke("ShowLoading", 0.5f);
    }

    /// <summary>
    /// Loads whatever GoToLevel last stored in QnGlobals.currentSceneName.
    /// </summary>
    void ShowLoading()
    {
        if (sceneClosingCallback != null)
        {
            sceneClosingCallback();
        }
        _currentSceneScript = null;
        QnHudController.Instance.ShowLoading();
        StartCoroutine(LoadAsyncAndActivateScene(TGlobalSingleton<QnGlobals>.Instance.currentSceneName));
    }

    public void ChangeScene()
    {
        if (nextSceneName != string.Empty)
        {
            QnHudController.Instance.ResetHint();
            GoToLevel(nextSceneName, saveSceneOnTransition);
        }
    }

    /// <summary>
    /// Stores the chosen dialog, then switches to a chapter "00" scene, which loads from the build.
    /// </summary>
    public void ShowCharacterDialog(string index)
    {
        TGlobalSingleton<QnGlobals>.Instance.selectedDialog = index;
        SwitchScene("00_00_dialog");
    }

    /// <summary>
    /// Called from the retry button: it resets the loading bar and flags, then preloads the current
    /// chapter again; the LoadingAsync loop waits for that result.
    /// </summary>
    private void ChapterPreloadRetry()
    { 
        disabledInput = true;

        QnHudController.Instance.ResetLoadingBar();
        QnHudController.Instance.HideNotifyDialog();
        QnHudController.Instance.UpdateLoadingBar(0.0f);

        QnGlobals.Instance.assetLoadingInterrupted = false;
        ChapterPreloadOk = false;

        StartCoroutine(assetBundleManager.PreloadChapter(QnGlobals.Instance.CurrentChapter, 3));
    }

    [HideInInspector]
    public bool ChapterPreloadOk = false;
    [HideInInspector]
    public bool ShowLoadRetryDialog = false;

    /// <summary>
    /// Before a chapter hub it preloads the chapter and waits until the load is not flagged as
    /// interrupted and ChapterPreloadOk is true, showing a retry dialog once. It then keeps the
    /// hidden-object bundle only if its name has the two-digit chapter ("07" for chapter 7),
    /// otherwise swapping it. Scenes outside chapter "00" come from their own bundle, reused when
    /// already held. The load is stored in _levelLoaders held back from activation.
    /// </summary>
    IEnumerator LoadingAsync(string sceneName)
    {
        if(sceneName.Substring(0, 2) != "00" && sceneName.Substring(3, 2) == "00")
        {
            QnGlobals.Instance.assetLoadingInterrupted = false;
            ShowLoadRetryDialog = true;
            ChapterPreloadOk = false;

            yield return assetBundleManager.PreloadChapter(QnGlobals.Instance.CurrentChapter, 3);

            while(QnGlobals.Instance.assetLoadingInterrupted || !ChapterPreloadOk)
            {
                if(ShowLoadRetryDialog)
                {
                    ShowLoadRetryDialog = false;
                    disabledInput = false;
                    QnHudController.Instance.ShowNotifyDialog("Error downloading data. Please check your internet connection and try again.", true,"Retry", ChapterPreloadRetry);
                }
                yield return null;
            }

            if (hoSearch != null)
            {
                if (!hoSearch.name.Contains(QnGlobals.Instance.CurrentChapter.ToString("D2")))
                {
                    hoSearch.Unload(true);
                    hoSearch = null;
                }
            }

            if (hoSearch == null)
            {
                yield return assetBundleManager.GetAssetBundle("ho_search_" + QnGlobals.Instance.CurrentChapter.ToString("D2"), delegate(AssetBundle bundle) { 
                    hoSearch = bundle; 
                }, 3);
            }
        }

        AsyncOperation operation = null;

        if(!sceneName.StartsWith("00"))
        {
            if (sceneBundle == null || sceneBundle.name != sceneName)
            {
                yield return assetBundleManager.GetAssetBundle(sceneName, delegate(AssetBundle bundle) { sceneBundle = bundle; }, 3);
            }

            operation = SceneManager.LoadSceneAsync(sceneBundle.GetAllScenePaths()[0]);
        }
        else
        {
            operation = SceneManager.LoadSceneAsync(sceneName);
        }

        operation.allowSceneActivation = false;
        _levelLoaders.Add(sceneName, operation);
        // With activation held back Unity stops progress at 0.9 and isDone stays false, so the
        // loop leaves at that point.
        while (!operation.isDone)
        {
            if (operation.progress == 0.9f)
            {
                break;
            }
            yield return null;
        }
    }

    // NOTE: LoadAsync calls an AsyncOperation which holds on to a reference of the async creator returned by BeginLoadAsync.
    // Just make sure to store a reference to the AsyncOperation at some point so it can get GC'ed later.
    // The async creator object holds on to the files it references until the AsyncOperation gets GC'ed.
    IEnumerator LoadAsyncAndActivateScene(string sceneName, float wait = 0f)
    {

        yield return new WaitForSeconds(0.1f);

        // A load prepared earlier with PreparLevel is reused; otherwise the scene is loaded now.
        if (!_levelLoaders.ContainsKey(sceneName) || _levelLoaders[sceneName].isDone)
        {
            yield return StartCoroutine(LoadingAsync(sceneName));
            QnHudController.Instance._loadingBar.Hide(0.0f, true);
        }

        QnHudController.Instance.ClearReferences();

        // Unload(false) frees the bundle but leaves objects already loaded from it in place.
        if (sceneBundle != null)
        {
            sceneBundle.Unload(false);
            sceneBundle = null;
        }

        yield return new WaitForSeconds(wait);
        showLoadingText = false;

        // Releasing activation lets the held load finish, which raises sceneLoaded and ends the
        // transition.
        if (_levelLoaders.ContainsKey(sceneName))
        {
            _levelLoaders[sceneName].allowSceneActivation = true;
            _levelLoaders.Remove(sceneName);
            this.sceneName = sceneName;
        }
    }
}
