/*
 * Keeps the game's persistent global state in one singleton: chapter progress and the new-chapter
 * countdown, objectives, per-location scores and stars, timed scene signals, pending actions,
 * achievement counters, the daily reward, the special offer and social-follow rewards. Serialize
 * and Deserialize write and read all of it as one ordered stream, with version checks for later
 * fields, and hand a middle section to QnHudController. Deserialize also works out the time spent
 * offline from the saved timestamp and takes it off the running timers. Two repeating Unity
 * invokes, UpdateSpecialOfferTime and NewChapterCounter, tick the offer and chapter countdowns
 * once per second and push the text to the HUD. Init must run before saving, since it creates the
 * save state.
 */
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class QnGlobals : TGlobalSingleton<QnGlobals>, QnSerializable
{
    public const string MAIN_MAP = "00_01_main_menu";

    /// <summary>
    /// Created by Init and created again by ResetPropeties, both times with the key "GAMEGLOBALS"
    /// and this object as the thing it saves.
    /// </summary>
    public QnSaveState saveState;

    public string currentSceneName;
    public string nextSceneName = string.Empty;

    public QnAppSettings appSettings = new QnAppSettings();

    /// <summary>
    /// pendingAction always holds the latest action passed to ScheduleAction, and RemoveAction sets
    /// it back to null; CompleteObjective reads its id. pendingActions holds one action per scene
    /// key, the first one scheduled, and is saved with the game.
    /// </summary>
    public QnGameAction pendingAction;
    public Dictionary<string, QnGameAction> pendingActions = new Dictionary<string, QnGameAction>();

    /// <summary>
    /// Must be set before UpdateLocationScore or UpdateLocationStarCount runs, because both use it
    /// without a null check.
    /// </summary>
    public QnGlobals.QnLocationInfo selectedLocation;

    public Dictionary<string, QnGlobals.QnLocationInfo> locations = new Dictionary<string, QnGlobals.QnLocationInfo>();

    /// <summary>
    /// Delayed calls keyed by scene name and method name; _state 1 means active and 0 inactive, and
    /// ProcessSignals drops the inactive ones.
    /// </summary>
    private List<QnSignal> _signals = new List<QnSignal>();
    /// <summary>
    /// Order matters: GetActiveObjective counts through this list. AddObjective keeps the names
    /// unique.
    /// </summary>
    private List<Objective> _objectives = new List<Objective>();

    /// <summary>
    /// Achievement counters. Each one is raised only by its Update method below and is saved and
    /// loaded as is.
    /// </summary>
    public int hiddenObjectsFound;
    public int hiddenObjectScenesPlayed;
    public int mgsCompleted;
    public int fiveStarsCount;

    public string selectedDialog = string.Empty;

    public static string gameNum = "GAME_1";

    /// <summary>
    /// Static, yet Serialize and Deserialize save and restore it with the instance data.
    /// </summary>
    public static string LastScene = string.Empty;
    public static string CurrentScene = string.Empty;
    public static string NextScene = string.Empty;

    /// <summary>
    /// Not saved; Deserialize works it out again as whole days between gameStartTime and now.
    /// </summary>
    public int totalPlayDays;
    public List<string> unlockedAchievements = new List<string>();

    /// <summary>
    /// Takes the construction time (UTC) on a fresh game and is replaced by the saved value on
    /// load.
    /// </summary>
    public System.DateTime gameStartTime = System.DateTime.UtcNow;

    private bool _init;

    /// <summary>
    /// Index of the last daily reward claimed and when it was claimed; OnDailyRewardClaimed moves
    /// both forward, and Deserialize works out _showDailyReward and _missedDays from the gap since
    /// that time.
    /// </summary>
    private int _lastDailyRewardIndex = 0;
    private System.DateTime _lastDailyRewardTime = System.DateTime.UtcNow;
    private bool _showDailyReward;
    private int _missedDays;

    private int _lastChapter = 1;

    /// <summary>
    /// _newChapterSeconds is the full countdown length and _newChapterActualSeconds the time left.
    /// A non-zero _newChapterSeconds is what IsOnChapterCountdown reports.
    /// </summary>
    private int _newChapterSeconds = 0;
    private int _newChapterActualSeconds = 0;
    private int _newChapterPrice = 0;
    private int _newChapterActualPrice = 0;

    private bool _showNewChapterScreen = false;

    public Sprite currentObjective;

    private bool _followBgClaimed;
    private bool _followGameClaimed;
    private bool _specialOfferBought;
    private bool _specialOfferTimerStarted;
    /// <summary>
    /// Seconds left on the special offer; it is saved and reduced by the offline time on load.
    /// </summary>
    private int _specialOfferTime;
    /// <summary>
    /// Starts true, so StartSpecialOffer can run in a new game; StopSpecialOffer is the only code
    /// here that sets it to false.
    /// </summary>
    private bool _specialOfferActive = true;
    /// <summary>
    /// Reused on every tick of the offer timer to build the countdown text.
    /// </summary>
    private StringBuilder _specialOfferStringBuilder = new StringBuilder();
    private bool _rateAppClaimed;
    private int _spinPrice;

    public float switchDelay;

    /// <summary>
    /// Both start two days before construction, in local time; they are saved from versions 12 and
    /// 13 onward.
    /// </summary>
    private System.DateTime _lastInvite = System.DateTime.Now.AddDays(-2);
    private System.DateTime _lastSpin = System.DateTime.Now.AddDays(-2);

    public const string BG_FACEBOOK_PAGE_ID = "YOUR_FACEBOOK_PAGE_ID";
    public const string GAME_FACEBOOK_PAGE_ID = "YOUR_FACEBOOK_PAGE_ID";

    public bool assetLoadingInterrupted = false;

    /// <summary>
    /// Indexed by chapter number. Only indices below LastChapter are saved and loaded, so
    /// LastChapter must stay at or below the array length of 100.
    /// </summary>
    public bool[] photoPuzzleComplete = new bool[100];

    [HideInInspector] public bool hoTutorialCompleted = false;
    [HideInInspector] public bool checkFacebookFollowBg = false;
    [HideInInspector] public bool checkFacebookFollowGame = false;
    [HideInInspector] public bool checkRate = false;
    [HideInInspector] public bool keepLoadingShown = false;
    [HideInInspector] public bool instructionsShown = false;
    [HideInInspector] public bool scrambleTutorialShown = false;
    [HideInInspector] public bool payOrWaitTutorialShown = false;
    [HideInInspector] public bool sharedChapterFb = false;

    /// <summary>
    /// The chapter countdown ticker starts only while LastChapter is at or below this value. It is
    /// saved from version 11 onward.
    /// </summary>
    [HideInInspector] public int LastChapterInBuild = 0;

    [HideInInspector] public string tutorialEvent = string.Empty;

    /// <summary>
    /// Values above 10000 are stored as 10000; for example 12000 becomes 10000. Deserialize writes
    /// _spinPrice directly, so a loaded value does not pass through this cap.
    /// </summary>
    public int SpinPrice
    {
        get { return _spinPrice; }
        set
        {
            if (value > 10000)
            {
                _spinPrice = 10000;
            }
            else
            {
                _spinPrice = value;
            }
        }
    }

    public System.DateTime LastInvite
    {
        get { return _lastInvite; }
        set { _lastInvite = value; }
    }

    public System.DateTime LastSpin
    {
        get { return _lastSpin; }
        set { _lastSpin = value; }
    }

    public bool SpecialOfferBought
    {
        get { return _specialOfferBought; }
        set { _specialOfferBought = value; }
    }

    public bool SpecialOfferActive
    {
        get { return _specialOfferActive; }
        set { _specialOfferActive = value; }
    }

    public bool RateAppClaimed
    {
        get { return _rateAppClaimed; }
    }

    public bool SpecialOfferTimerStarted
    {
        get { return _specialOfferTimerStarted; }
        set { _specialOfferTimerStarted = value; }
    }

    public bool ShowDailyReward
    {
        get { return _showDailyReward; }
        set { _showDailyReward = value; }
    }

    public int LastDailyRewardIndex
    {
        get { return _lastDailyRewardIndex; }
        set { _lastDailyRewardIndex = value; }
    }

    public int MissedDays
    {
        get { return _missedDays; }
        set { _missedDays = value; }
    }

    public int NewChapterActualTime
    {
        get { return _newChapterActualSeconds; }
    }

    /// <summary>
    /// LastChapter starts at 1 and CurrentChapter at -1. Whether the two are equal decides
    /// IsChapterComplete, IsObjectiveActive and CheckIfAnyObjectiveSolvable.
    /// </summary>
    public int LastChapter
    {
        get { return _lastChapter; }
        set { _lastChapter = value; }
    }

    private int _currentChapter = -1;

    public int CurrentChapter
    {
        get { return _currentChapter; }
        set { _currentChapter = value; }
    }

    public int NewChapterActualPrice
    {
        get { return _newChapterActualPrice; }
    }

    public bool ShowNewChapterScreen
    {
        get { return _showNewChapterScreen; }
        set { _showNewChapterScreen = value; }
    }

    /// <summary>
    /// Progress for one location, stored in locations under its name. score adds up over plays and
    /// highscore keeps the best single result; see UpdateLocationScore.
    /// </summary>
    public class QnLocationInfo
    {
        public string name;
        public int starCount;
        public int energyCost;
        public string actualName;
        public int score;
        public int highscore;
        public QnGlobals.HoType type;
        public int hoPlays;

        public QnLocationInfo(string name, int starCount, int energyCost, string actualName, int score, int highscore, QnGlobals.HoType type, int hoPlays)
        {
            this.name = name;
            this.starCount = starCount;
            this.energyCost = 0;
            this.actualName = actualName;
            this.score = score;
            this.highscore = highscore;
            this.type = type;
            this.hoPlays = hoPlays;
        }

        /// <summary>
        /// Copy constructor. SaveLocation uses it so the dictionary holds its own instance rather
        /// than the caller's.
        /// </summary>
        public QnLocationInfo(QnGlobals.QnLocationInfo loc)
        {
            name = loc.name;
            starCount = loc.starCount;
            energyCost = 0;
            actualName = loc.actualName;
            score = loc.score;
            highscore = loc.highscore;
            type = loc.type;
            hoPlays = loc.hoPlays;
        }

        /// <summary>
        /// Built from the fields of a QnLocation in the scene.
        /// </summary>
        public QnLocationInfo(QnLocation loc)
        {
            name = loc.locationName;
            starCount = loc.starCountValue;
            energyCost = 0;
            actualName = loc.actualLocationName;
            score = loc.score;
            highscore = loc.highscore;
            type = loc.type;
            hoPlays = loc.hoPlays;
        }
    }

    public class QnCaseInfo
    {
        public string name;
        public int starCount;

        public QnCaseInfo(string name, int starCount)
        {
            this.name = name;
            this.starCount = starCount;
        }
    }

    public enum HoType
    {
        DEFAULT,
        SILOUETTE,
        COLLECTION,
        SCRAMBLED
    }

    /// <summary>
    /// Cast to int and used as notification ids. The implicit values are ENERGY 0 through OBJECTIVE
    /// 3, so reordering the members changes which scheduled notification a cancel call hits.
    /// </summary>
    public enum NotificationID
    {
        ENERGY,
        NEW_CHAPTER,
        DAILY_REWARD,
        OBJECTIVE
    }
    public static string CDN_HOST = string.Empty;

    /// <summary>
    /// Sets the static CDN_HOST by platform: the Windows and macOS players use an AssetBundles
    /// subfolder of the working directory, and every other platform gets a fixed absolute path.
    /// </summary>
    void Awake()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            CDN_HOST = System.IO.Directory.GetCurrentDirectory() + "/AssetBundles/StandaloneWindows";
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            CDN_HOST = System.IO.Directory.GetCurrentDirectory() + "/AssetBundles/StandaloneOSXUniversal";
        }
        else
        {
            CDN_HOST = "C:/Studio/Projects/HiddenGame/unityProject - old version/AssetBundles/StandaloneWindows";
        }
    }

    /// <summary>
    /// Only the first call does any work, because _init guards it; later calls keep the existing
    /// save state and app settings.
    /// </summary>
    public void Init()
    {
        if (!_init)
        {
            Debug.Log("Globals initialized");
            saveState = new QnSaveState("GAMEGLOBALS", this);
            appSettings.Init();
            _init = true;
        }
    }

    #region special offer

    /// <summary>
    /// Runs only while the offer is active and its timer has not started, so repeated calls cannot
    /// add a second ticker or reset the time left.
    /// </summary>
    public void StartSpecialOffer()
    {
        if (SpecialOfferActive && !SpecialOfferTimerStarted)
        {
            SpecialOfferTimerStarted = true;

            // 86400 seconds is 24 hours.
            _specialOfferTime = 86400;
            // The first tick fires almost at once and the rest follow every second, so the HUD
            // shows 23:59:59 right after the offer starts.
            InvokeRepeating("UpdateSpecialOfferTime", 0.00001f, 1.0f);

            TPlainSingleton<QnHudController>.Instance._specialOfferButton.Show(1.0f);
        }
    }

    /// <summary>
    /// Counts down one second, then formats hours:minutes:seconds with only the seconds padded. For
    /// example, 3726 left drops to 3725, which gives 62 minutes, then 1 hour and 2 minutes, and 5
    /// seconds, so the text is "1:2:05".
    /// </summary>
    public void UpdateSpecialOfferTime()
    {
        _specialOfferTime--;

        int minutes = _specialOfferTime / 60;
        int hours = minutes / 60;
        minutes -= hours * 60;

        int seconds = _specialOfferTime % 60;

        // Clearing the length and capacity lets the same builder be used again on each tick.
        _specialOfferStringBuilder.Length = 0;
        _specialOfferStringBuilder.Capacity = 0;

        _specialOfferStringBuilder.Append(hours);
        _specialOfferStringBuilder.Append(":");
        _specialOfferStringBuilder.Append(minutes);
        _specialOfferStringBuilder.Append(":");
        _specialOfferStringBuilder.Append(seconds.ToString("D2"));

        TPlainSingleton<QnHudController>.Instance.UpdateSpecialOfferText(_specialOfferStringBuilder.ToString());

        // When the time reaches zero the ticker stops and the offer ends.
        if (_specialOfferTime <= 0)
        {
            CancelInvoke("UpdateSpecialOfferTime");
            StopSpecialOffer();
        }
    }

    /// <summary>
    /// Ending the offer also marks it as bought. Deserialize brings an offer back only when it is
    /// neither active nor bought, so an expired offer stays off.
    /// </summary>
    public void StopSpecialOffer()
    {
        if (_specialOfferActive)
        {
            SpecialOfferActive = false;
            SpecialOfferBought = true;

            TPlainSingleton<QnHudController>.Instance._specialOfferButton.FadeOut(0.3f, 0.0f, -1.0f, true);
        }
    }

    #endregion

    #region achievements

    /// <summary>
    /// The thresholds are checked for equality, so each achievement is reported only at the
    /// increment that lands exactly on 50, 150 or 400. Counters loaded past a threshold do not
    /// report it again. The same pattern holds in the three methods below.
    /// </summary>
    public void UpdateHiddenObjectsFound()
    {
        hiddenObjectsFound++;

        if (hiddenObjectsFound == 50)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQAw", 100);
        }
        else if (hiddenObjectsFound == 150)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQBA", 100);
        }
        else if (hiddenObjectsFound == 400)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQBQ", 100);
        }
    }

    public void UpdateHiddenScenesCompleted()
    {
        hiddenObjectScenesPlayed++;

        if (hiddenObjectScenesPlayed == 10)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQBg", 100);
        }
        else if (hiddenObjectScenesPlayed == 50)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQBw", 100);
        }
        else if (hiddenObjectScenesPlayed == 150)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQCA", 100);
        }
    }

    public void UpdateMgsCompleted()
    {
        mgsCompleted++;

        if (mgsCompleted == 10)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQCQ", 100);
        }
        else if (mgsCompleted == 30)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQCg", 100);
        }
        else if (mgsCompleted == 90)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQCw", 100);
        }
    }

    public void UpdateFiveStars()
    {
        fiveStarsCount++;

        if (fiveStarsCount == 3)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQDA", 100);
        }
        else if (fiveStarsCount == 10)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQDQ", 100);
        }
        else if (fiveStarsCount == 30)
        {
            QnSocial.Instance.UnlockAchievement("CgkIjtC1-7cFEAIQDg", 100);
        }
    }

    #endregion

    /// <summary>
    /// Every value must be written in exactly the order Deserialize reads it, including the version
    /// checks and the HUD section in the middle. A field added on one side only shifts every read
    /// after it.
    /// </summary>
    public void Serialize(int version, QnBinaryWriter writer)
    {
        // The save time goes first, in sortable "s" format from UTC; Deserialize takes it from the
        // current time to get the seconds spent offline.
        writer.WriteString(System.DateTime.UtcNow.ToString("s"));

        // bg follow
        writer.WriteBool(_followBgClaimed);
        // game follow
        writer.WriteBool(_followGameClaimed);
        // rate
        writer.WriteBool(_rateAppClaimed);

        writer.WriteInt(_currentChapter);
        writer.WriteInt(_lastChapter);

        // version 11
        if (version >= 11)
        {
            // The version checks here and below mirror those in Deserialize, so older saves
            // without these fields still line up.
            writer.WriteInt(LastChapterInBuild);
        }

        // version 12
        if (version >= 12)
        {
            writer.WriteString(_lastInvite.ToString("s"));
        }

        // version 13
        if (version >= 13)
        {
            writer.WriteString(_lastSpin.ToString("s"));
            writer.WriteInt(_spinPrice);
        }
        
        writer.WriteString(gameStartTime.ToString("s"));

        // special offer
        writer.WriteBool(_specialOfferTimerStarted);
        writer.WriteBool(_specialOfferActive);
        writer.WriteInt(_specialOfferTime);
        writer.WriteBool(_specialOfferBought);

        // achievements
        writer.WriteInt(hiddenObjectsFound);
        writer.WriteInt(hiddenObjectScenesPlayed);
        writer.WriteInt(mgsCompleted);
        writer.WriteInt(fiveStarsCount);

        writer.WriteBool(instructionsShown);

        // LastChapter was written earlier in the stream, so the reader knows how many flags follow
        // before it reaches them.
        for (int i = 0; i < LastChapter; i++)
        {
            writer.WriteBool(photoPuzzleComplete[i]);
        }

        // A null scene name is written as an empty string.
        string str = string.Empty;
        if (currentSceneName != null)
        {
            str = currentSceneName;
        }
        writer.WriteString(str);
        writer.WriteString(LastScene);

        // The count comes first so Deserialize knows how many records to read; each record follows
        // the QnLocationInfo field order.
        writer.WriteInt(locations.Count);
        foreach (KeyValuePair<string, QnGlobals.QnLocationInfo> v in locations)
        {
            writer.WriteString(v.Value.name);
            writer.WriteInt(v.Value.starCount);
            writer.WriteInt(v.Value.energyCost);
            writer.WriteString(v.Value.actualName);
            writer.WriteInt(v.Value.score);
            writer.WriteInt(v.Value.highscore);
            writer.WriteInt((int)v.Value.type);
            writer.WriteInt(v.Value.hoPlays);
        }

        // QnHudController writes its own section here, between the locations and the signals.
        TPlainSingleton<QnHudController>.Instance.Serialize(version, writer);

        int size = _signals.Count;
        writer.WriteInt(size);
        for (int i = 0; i < size; i++)
        {
            QnSignal s = _signals[i];
            writer.WriteInt(s._state);
            writer.WriteString(s._sceneName);
            writer.WriteString(s._signalName);
            writer.WriteString(s._stringParam);
            writer.WriteFloat(s._timeout);
        }

        int objectiveCount = _objectives.Count;
        writer.WriteInt(objectiveCount);
        for (int i = 0; i < objectiveCount; i++)
        {
            writer.WriteInt((int)_objectives[i].currentState);
            writer.WriteString(_objectives[i].name);
            writer.WriteInt(_objectives[i].starCount);
            writer.WriteInt(_objectives[i].cashCost);
            writer.WriteInt((int)_objectives[i].type);
            writer.WriteString(_objectives[i].item);
            writer.WriteInt(_objectives[i].time);
            writer.WriteInt(_objectives[i].currentTime);
            writer.WriteString(_objectives[i].location);
            // Saving also clears each objective's cluePopup and thumbnail; neither is written to
            // the stream.
            _objectives[i].cluePopup = null;
            _objectives[i].thumbnail = null;
        }

        // Each action is written with its scene key, and its parameter list is prefixed by a
        // count.
        writer.WriteInt(pendingActions.Count);
        foreach (KeyValuePair<string, QnGameAction> v in pendingActions)
        {
            writer.WriteString(v.Key);
            writer.WriteString(v.Value.id);
            writer.WriteInt((int)v.Value.type);
            writer.WriteString(v.Value.name);
            int parameterCount = v.Value.parameters.Count;
            writer.WriteInt(parameterCount);
            for (int j = 0; j < parameterCount; j++)
            {
                writer.WriteString(v.Value.parameters[j]);
            }
        }

        writer.WriteInt(_lastDailyRewardIndex);
        writer.WriteString(_lastDailyRewardTime.ToString("s"));

        writer.WriteBool(sharedChapterFb);
        writer.WriteBool(scrambleTutorialShown);

        // version 11
        if (version >= 11)
        {
            writer.WriteBool(payOrWaitTutorialShown);
        }

        writer.WriteBool(hoTutorialCompleted);

        writer.WriteInt(_newChapterPrice);
        writer.WriteInt(_newChapterSeconds);
        writer.WriteInt(_newChapterActualSeconds);
        writer.WriteBool(_showNewChapterScreen);

        int achievementCount = unlockedAchievements.Count;
        writer.WriteInt(achievementCount);

        for (int i = 0; i < achievementCount; i++)
        {
            writer.WriteString(unlockedAchievements[i]);
        }
    }

    /// <summary>
    /// Reads the stream written by Serialize in the same order. Along the way it applies the time
    /// passed since the save to the offer timer, timed objectives, the daily reward and the chapter
    /// countdown.
    /// </summary>
    public void Deserialize(int version, QnBinaryReader reader)
    {
        System.DateTime now = System.DateTime.UtcNow;
        System.DateTime saveTime = System.DateTime.Parse(reader.ReadString());

        // Whole seconds between the save and now. For example, a save 2.5 hours old gives 9000.
        int deltaTime = (int)(now - saveTime).TotalSeconds;

        // bg follow
        _followBgClaimed = reader.ReadBool();
        // game follow
        _followGameClaimed = reader.ReadBool();
        // rate
        _rateAppClaimed = reader.ReadBool();

        CurrentChapter = reader.ReadInt();
        LastChapter = reader.ReadInt();

        // version 11
        if (version >= 11)
        {
            LastChapterInBuild = reader.ReadInt();
        }

        // version 12
        if (version >= 12)
        {
            LastInvite = System.DateTime.Parse(reader.ReadString());
        }

        // version 13
        if (version >= 13)
        {
            LastSpin = System.DateTime.Parse(reader.ReadString());
            // Written straight to the field, so the 10000 cap in SpinPrice does not apply here.
            _spinPrice = reader.ReadInt();
        }

        gameStartTime = System.DateTime.Parse(reader.ReadString());

        // Truncated whole days; a game started 3.9 days ago gives 3.
        totalPlayDays = (int)(now - gameStartTime).TotalDays;

        // special offer
        _specialOfferTimerStarted = reader.ReadBool();
        _specialOfferActive = reader.ReadBool();
        _specialOfferTime = reader.ReadInt();
        _specialOfferBought = reader.ReadBool();

        // if offer wasn't bought yet, activate it again
        if (!_specialOfferActive && !_specialOfferBought)
        {
            // Only the active flag is restored here; the timer does not start until
            // StartSpecialOffer or a later load runs it.
            _specialOfferActive = true;
        }
        else if (_specialOfferActive && _specialOfferTimerStarted)
        {
            // offer didn't yet expire
            _specialOfferTime -= deltaTime;

            // For example, 3600 seconds left and 5000 seconds offline gives -1400, so the time is
            // clamped to 0 and the offer ends. With 10000 left the result is 5000 and the ticker
            // resumes.
            if (_specialOfferTime <= 0)
            {
                // offer expired meantime
                _specialOfferTime = 0;
                StopSpecialOffer();
            }
            else
            {
                // The check keeps a second ticker from starting when the game loads into an object
                // whose ticker is already running.
                if(!IsInvoking("UpdateSpecialOfferTime"))
                {
                    InvokeRepeating("UpdateSpecialOfferTime", 0.00001f, 1.0f);
                }
            }
        }

        // achievements
        hiddenObjectsFound = reader.ReadInt();
        hiddenObjectScenesPlayed = reader.ReadInt();
        mgsCompleted = reader.ReadInt();
        fiveStarsCount = reader.ReadInt();

        instructionsShown = reader.ReadBool();

        // LastChapter was just read, so this loop reads the same number of flags Serialize wrote.
        for (int i = 0; i < LastChapter; i++)
        {
            photoPuzzleComplete[i] = reader.ReadBool();
        }

        currentSceneName = reader.ReadString();
        LastScene = reader.ReadString();

        int locSize = reader.ReadInt();
        // The dictionary is cleared first, so keys from an earlier load or session cannot clash
        // with Add.
        locations.Clear();
        for (int i = 0; i < locSize; i++)
        {
            string locName = reader.ReadString();
            // The reads sit in the argument list; C# evaluates arguments left to right, so they
            // take the fields in the order Serialize wrote them.
            locations.Add(
                locName, new QnLocationInfo(
                    locName,
                    reader.ReadInt(), //starcount
                    reader.ReadInt(), //energycost
                    reader.ReadString(), //actual name
                    reader.ReadInt(), //score
                    reader.ReadInt(), //highscore
                    (HoType)reader.ReadInt(), //type
                    reader.ReadInt())); //hoplays

        }

        // This call must take exactly the bytes QnHudController.Serialize wrote, because the
        // signal records follow straight after.
        if (TPlainSingleton<QnHudController>.Instance)
        {
            TPlainSingleton<QnHudController>.Instance.Deserialize(version, reader);
        }

        // Signal timeouts are restored as saved; unlike objectives and the offer, they are not
        // reduced by the offline time.
        _signals.Clear();
        int size = reader.ReadInt();
        for (int i = 0; i < size; i++)
        {
            QnSignal s = new QnSignal();
            s._state = reader.ReadInt();
            s._sceneName = reader.ReadString();
            s._signalName = reader.ReadString();
            s._stringParam = reader.ReadString();
            s._timeout = reader.ReadFloat();
            _signals.Add(s);
        }

        _objectives.Clear();
        int objectiveCount = reader.ReadInt();
        for (int i = 0; i < objectiveCount; i++)
        {
            Objective obj = new Objective();
            obj.currentState = (Objective.ObjectiveState)reader.ReadInt();
            obj.name = reader.ReadString();
            obj.starCount = reader.ReadInt();
            obj.cashCost = reader.ReadInt();
            obj.type = (Objective.ObjectiveType)reader.ReadInt();
            obj.item = reader.ReadString();
            obj.time = reader.ReadInt();
            obj.currentTime = reader.ReadInt();
            // Only objectives on a running timer lose the offline seconds.
            if (obj.currentState == Objective.ObjectiveState.ON_TIMER)
            {
                obj.currentTime -= deltaTime;
            }
            // With the value itself as the upper bound, this only raises negatives to zero. For
            // example, 30 left and 100 seconds offline gives -70, which becomes 0.
            obj.currentTime = Mathf.Clamp(obj.currentTime, 0, obj.currentTime);
            obj.location = reader.ReadString();
            _objectives.Add(obj);
        }

        // The current scene script is asked to refresh its objectives, except when the active
        // scene is the "to be continued" screen.
        if (SceneManager.GetActiveScene().name != "00_00_to be continued_screen")
        {
            TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("UpdateObjectives");
        }

        pendingActions.Clear();
        int actionCount = reader.ReadInt();
        for (int i = 0; i < actionCount; i++)
        {
            QnGameAction action = new QnGameAction();
            string sceneKey = reader.ReadString();
            action.id = reader.ReadString();
            action.type = (QnGameAction.QnGameActionType)reader.ReadInt();
            action.name = reader.ReadString();
            // The action is added before its parameters are read and then looked up again by key
            // to fill them. A duplicate scene key would make Add throw.
            pendingActions.Add(sceneKey, action);
            int parameterCount = reader.ReadInt();
            for (int j = 0; j < parameterCount; j++)
            {
                pendingActions[sceneKey].parameters.Add(reader.ReadString());
            }
        }

        _lastDailyRewardIndex = reader.ReadInt();
        System.DateTime now2 = System.DateTime.UtcNow;
        _lastDailyRewardTime = System.DateTime.Parse(reader.ReadString());

        // Truncated whole days since the last claim. 0.9 days gives 0, so no reward is shown. 2.5
        // days gives 2, so the reward is shown and _missedDays becomes 1. _missedDays is set only
        // when the gap is more than one day.
        int daysBetween = (int)(now2 - _lastDailyRewardTime).TotalDays;

        if (daysBetween > 0)
        {
            _showDailyReward = true;

            if (daysBetween > 1)
            {
                _missedDays = daysBetween - 1;
            }
        }
        else
        {
            _showDailyReward = false;
        }

        sharedChapterFb = reader.ReadBool();
        scrambleTutorialShown = reader.ReadBool();

        // version 11
        if (version >= 11)
        {
            payOrWaitTutorialShown = reader.ReadBool();
        }

        hoTutorialCompleted = reader.ReadBool();
        _newChapterPrice = reader.ReadInt();

        _newChapterSeconds = reader.ReadInt();
        _newChapterActualSeconds = reader.ReadInt();
        _showNewChapterScreen = reader.ReadBool();

        // Records whether a countdown was in progress when the game was saved, before offline time
        // is taken off.
        bool wasOn = false;
        if (_newChapterActualSeconds > 0)
        {
            wasOn = true;
        }

        // Offline time is taken off only while the chapter exists in the build and the countdown
        // has already moved from its full length. For example, 3600 total, 3000 left and 1000
        // offline gives 2000 left; 3000 offline would floor it at 0.
        if (LastChapter <= LastChapterInBuild)
        {
            if (_newChapterActualSeconds != _newChapterSeconds)
            {
                _newChapterActualSeconds -= deltaTime;

                if (_newChapterActualSeconds < 0)
                {
                    _newChapterActualSeconds = 0;
                }
            }
        }

        // Time still left means the ticker runs again, if the chapter is in the build, and the
        // new-chapter screen is flagged.
        if (_newChapterActualSeconds > 0)
        {
            if (!IsInvoking("NewChapterCounter"))
            {
                if (LastChapter <= LastChapterInBuild)
                {
                    InvokeRepeating("NewChapterCounter", 0.001f, 1.0f);
                }
            }

            _showNewChapterScreen = true;
        }
        else
        {
            // A countdown that finished while the game was closed still flags the new-chapter
            // screen once; its notification and ticker are then cancelled.
            if (wasOn)
            {
                _showNewChapterScreen = true;
            }

            UTNotifications.Manager.Instance.CancelNotification((int)NotificationID.NEW_CHAPTER);
            CancelInvoke("NewChapterCounter");
        }

        unlockedAchievements.Clear();
        int achievementCount = reader.ReadInt();
        for (int i = 0; i < achievementCount; i++)
        {
            unlockedAchievements.Add(reader.ReadString());
        }
    }

    public void OnDailyRewardClaimed()
    {
        // Indices go up by one per claim; stepping onto 27 wraps back to 22, so after the first
        // run the rewards cycle through 22 to 26. For example, 26 goes to 27 and becomes 22.
        LastDailyRewardIndex++;

        if (LastDailyRewardIndex == 27)
        {
            LastDailyRewardIndex = 22;
        }

        ShowDailyReward = false;

        _lastDailyRewardTime = System.DateTime.UtcNow;

        // The reminder is scheduled 86400 seconds, one day, after the claim, which matches the day
        // gap Deserialize checks.
        UTNotifications.Manager.Instance.ScheduleNotification(
            86400,
            TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_title"),
            TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_text_daily"),
            (int)NotificationID.DAILY_REWARD
        );
    }

    /// <summary>
    /// Removing inside foreach is allowed here only because the loop breaks straight away.
    /// </summary>
    public void RemoveAction(string scene)
    {
        if (pendingActions == null) return;

        foreach (KeyValuePair<string, QnGameAction> v in pendingActions)
        {
            if (v.Key == scene)
            {
                pendingActions.Remove(v.Key);
                pendingAction = null;
                break;
            }
        }
    }

    /// <summary>
    /// Every action except LOCATION_UNLOCK, NONE and CUSTOM sets keepLoadingShown. pendingAction is
    /// always replaced, but a scene that already has a pending action keeps its first one in the
    /// dictionary.
    /// </summary>
    public void ScheduleAction(string scene, QnGameAction gac)
    {
        if (gac.type != QnGameAction.QnGameActionType.LOCATION_UNLOCK
            && gac.type != QnGameAction.QnGameActionType.NONE
            && gac.type != QnGameAction.QnGameActionType.CUSTOM)
        {
            keepLoadingShown = true;
        }

        pendingAction = gac;

        if (pendingActions != null && !pendingActions.ContainsKey(scene))
        {
            pendingActions.Add(scene, gac);
        }
    }

    /// <summary>
    /// Reports every name in unlockedAchievements again, whether or not it was reported before.
    /// </summary>
    public void ReportUnlockedAchievements()
    {
        for (int i = 0; i < unlockedAchievements.Count; i++)
        {
            QnSocial.Instance.UnlockAchievement(unlockedAchievements[i], 100);
        }
    }

    /// <summary>
    /// HoScore is added to the running total every play, while the highscore changes only when one
    /// play beats it.
    /// </summary>
    public void UpdateLocationScore()
    {
        selectedLocation.score += TPlainSingleton<QnHudController>.Instance.HoScore();

        if (TPlainSingleton<QnHudController>.Instance.HoScore() > selectedLocation.highscore)
        {
            selectedLocation.highscore = TPlainSingleton<QnHudController>.Instance.HoScore();
        }
    }

    /// <summary>
    /// The HUD gets the star count from before the update. Nothing changes once a location has 5
    /// stars. Reaching 5 counts toward UpdateFiveStars and sets the location's energy cost to 0.
    /// The stored count only goes up.
    /// </summary>
    public void UpdateLocationStarCount()
    {
        TPlainSingleton<QnHudController>.Instance.PreviousHoStars = selectedLocation.starCount;

        if (selectedLocation.starCount < 5)
        {
            int starCount = GetStarCountForLocation();
            if (starCount == 5)
            {
                UpdateFiveStars();
                selectedLocation.energyCost = 0;
            }
            if (starCount > selectedLocation.starCount)
            {
                selectedLocation.starCount = starCount;
                TPlainSingleton<QnHudController>.Instance.IncreaseTotalStarsCount();
            }
        }
    }

    /// <summary>
    /// _hoStarLevels holds the score gap for each star, and their running sum gives the thresholds.
    /// If the levels were 100, 200, 300, then stars 1 and score 150 give 300 - 150 = 150. A stars
    /// value at or past the array length returns 0.
    /// </summary>
    public int GetNextStarScore(int score, int stars)
    {
        int interval = 0;
        for (int i = 0; i < TGlobalSingleton<QnGame>.Instance._hoStarLevels.Length; i++)
        {
            interval += TGlobalSingleton<QnGame>.Instance._hoStarLevels[i];
            if (i == stars)
            {
                return interval - score;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns how many running-sum thresholds the selected location's score has reached. With
    /// levels 100, 200, 300: score 50 gives 0, score 350 gives 2 because it lies between 300 and
    /// 600, and score 650 gives 3 on the last level.
    /// </summary>
    int GetStarCountForLocation()
    {
        int interval = 0;
        for (int i = 0; i < TGlobalSingleton<QnGame>.Instance._hoStarLevels.Length; i++)
        {
            interval += TGlobalSingleton<QnGame>.Instance._hoStarLevels[i];

            if (i == 0 && selectedLocation.score < interval)
            {
                return 0;
            }

            if (i == TGlobalSingleton<QnGame>.Instance._hoStarLevels.Length - 1 && selectedLocation.score >= interval)
            {
                return i + 1;
            }

            if (selectedLocation.score >= interval && selectedLocation.score < interval + TGlobalSingleton<QnGame>.Instance._hoStarLevels[i + 1])
            {
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Both overloads insert a copy when the name is new, then copy the changeable fields. The
    /// name, actual name and type of an entry that already exists stay as they are.
    /// </summary>
    public void SaveLocation(QnLocation location)
    {
        SaveLocation(new QnLocationInfo(location));
    }

    public void SaveLocation(QnGlobals.QnLocationInfo location)
    {
        if (!locations.ContainsKey(location.name))
        {
            locations.Add(location.name, new QnGlobals.QnLocationInfo(location));
        }

        locations[location.name].starCount = location.starCount;
        locations[location.name].score = location.score;
        locations[location.name].highscore = location.highscore;
        locations[location.name].hoPlays = location.hoPlays;
        locations[location.name].energyCost = location.energyCost;
    }

    /// <summary>
    /// Adds the stars of every location whose key starts with the two-character case id, for
    /// example "03". Keys shorter than two characters make Substring throw.
    /// </summary>
    public int GetCaseStarCount(string caseId)
    {
        int cnt = 0;
        foreach (KeyValuePair<string, QnGlobals.QnLocationInfo> v in locations)
        {
            if (v.Key.Substring(0, 2) == caseId)
            {
                cnt += v.Value.starCount;
            }
        }
        return cnt;
    }

    /// <summary>
    /// Counts 5 possible stars for each scene of the case, skipping scenes whose level part,
    /// characters 3 and 4, is "00"; that is the case-map scene GetCaseMapLevel looks for. For
    /// example, "03_00_a", "03_01_b" and "03_02_c" give 10.
    /// </summary>
    public int GetCaseTotalStarCount(string caseId)
    {
        int stars = 0;
        for (int i = 0; i < TGlobalSingleton<QnGame>.Instance._scenes.Count; i++)
        {
            if (TGlobalSingleton<QnGame>.Instance._scenes[i].Substring(0, 2) == caseId && TGlobalSingleton<QnGame>.Instance._scenes[i].Substring(3, 2) != "00")
            {
                stars += 5;
            }
        }

        return stars;
    }

    /// <summary>
    /// Dictionary.Add throws if the name is already present; SaveLocation is the overload that
    /// handles existing entries.
    /// </summary>
    public void AddLocation(QnLocation loc)
    {
        locations.Add(loc.locationName, new QnGlobals.QnLocationInfo(loc));
    }

    /// <summary>
    /// Stores the instance it is given, not a copy.
    /// </summary>
    public void AddLocation(QnGlobals.QnLocationInfo loc)
    {
        locations.Add(loc.name, loc);
    }

    /// <summary>
    /// Sets up the wait for the next chapter: val is in seconds and price is the skip price.
    /// </summary>
    public void SetNewChapterCountdown(int val, int price)
    {
        // At chapters 7, 14 and 20 the chapter number does not advance; a photo puzzle objective
        // is added instead. IsObjectiveActive shows it only while viewing an earlier chapter.
        if (LastChapter != 7 && LastChapter != 14 && LastChapter != 20)
        {
            LastChapter++;
        }
        else
        {
            AddObjective("photo_puzzle", 6, 0, 0, Objective.ObjectiveType.PHOTO_PUZZLE, -1);
        }

        _newChapterSeconds = val;
        _newChapterActualSeconds = _newChapterSeconds;
        _newChapterPrice = price;
        _newChapterActualPrice = _newChapterPrice;
        sharedChapterFb = false;

        // The ticker runs only for chapters in the build, but the notification below is scheduled
        // in every case.
        if (LastChapter <= LastChapterInBuild)
        {
            InvokeRepeating("NewChapterCounter", 0.001f, 1.0f);
        }


        UTNotifications.Manager.Instance.ScheduleNotification(
            val,
            TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_title"),
            TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_text_chapter"),
            (int)NotificationID.NEW_CHAPTER
        );

        TPlainSingleton<QnHudController>.Instance.ShowNewChapterScreen();
    }
    /// <summary>
    /// Each tick keeps the skip price at the chapter's price, which also restores it after a load
    /// (it is not saved). The ticker stops exactly at zero; if the count is already zero or below
    /// when it starts, it keeps running.
    /// </summary>
    void NewChapterCounter()
    {
        --_newChapterActualSeconds;
        _newChapterActualPrice = _newChapterPrice;
        TPlainSingleton<QnHudController>.Instance.UpdateNewChapterTimer();

        if (_newChapterActualSeconds == 0)
        {
            CancelInvoke("NewChapterCounter");
        }
    }

    /// <summary>
    /// Zeroing _newChapterSeconds makes IsOnChapterCountdown return false.
    /// </summary>
    public void StopNewChapterCounter()
    {
        UTNotifications.Manager.Instance.CancelNotification((int)NotificationID.NEW_CHAPTER);
        CancelInvoke("NewChapterCounter");
        _newChapterSeconds = 0;
        _newChapterActualSeconds = 0;
    }

    public bool IsOnChapterCountdown()
    {
        return _newChapterSeconds != 0;
    }

    public void ClearObjectives()
    {
        _objectives.Clear();
    }

    /// <summary>
    /// Resets progress for a new game. Only the fields listed here change; the achievement
    /// counters, signals, special offer state and unlocked achievements keep their values.
    /// </summary>
    public void ResetPropeties()
    {
        locations.Clear();
        _objectives.Clear();

        appSettings = new QnAppSettings();
        appSettings.Init();

        _lastDailyRewardIndex = 0;
        LastChapter = 1;

        _newChapterPrice = 0;
        _newChapterSeconds = 0;
        _newChapterActualSeconds = 0;

        hoTutorialCompleted = false;
        _followBgClaimed = false;
        _followGameClaimed = false;

        pendingActions.Clear();

        // The HUD is set to 10 coins, 0 max energy with energy filled to that, 5 magnets and 15
        // hints.
        TPlainSingleton<QnHudController>.Instance.UpdateCoins(10);
        TPlainSingleton<QnHudController>.Instance.MaxEnergy = 0;
        TPlainSingleton<QnHudController>.Instance.UpdateEnergy(TPlainSingleton<QnHudController>.Instance.MaxEnergy);
        TPlainSingleton<QnHudController>.Instance.Magnet = 5;
        TPlainSingleton<QnHudController>.Instance.Hint = 15;

        saveState = new QnSaveState("GAMEGLOBALS", this);
    }

    /// <summary>
    /// Finds the index of the first active signal that matches both names, where CompareTo returns
    /// 0, or -1 if there is none. Inactive entries are skipped, so an aborted signal can be added
    /// again as a new one.
    /// </summary>
    int FindSignal(string sceneName, string signalName)
    {
        for (int i = 0; i < _signals.Count; i++)
        {
            QnSignal signal = _signals[i];

            if (signal._state == 1 // QnSignal.ACTIVE
                && signal._sceneName.CompareTo(sceneName) == 0
                && signal._signalName.CompareTo(signalName) == 0)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// If an active signal with the same scene and name exists, only its timeout and parameter are
    /// replaced, so repeated calls push back the same signal instead of stacking copies.
    /// </summary>
    public void Signal(string sceneName, string signalName, float timeout, string stringParam = "")
    {
        int idx = FindSignal(sceneName, signalName);
        if (idx >= 0)
        {
            _signals[idx]._stringParam = stringParam;
            _signals[idx]._timeout = timeout;
        }
        else
        {
            QnSignal signal = new QnSignal();
            signal._state = 1; // QnSignal.ACTIVE
            signal._sceneName = sceneName;
            signal._signalName = signalName;
            signal._stringParam = stringParam;
            signal._timeout = timeout;

            _signals.Add(signal);
        }
    }

    /// <summary>
    /// Only marks the signal inactive; the next ProcessSignals call removes it, whatever scene that
    /// call is for.
    /// </summary>
    public void AbortSignal(string sceneName, string signalName)
    {
        int idx = FindSignal(sceneName, signalName);
        if (idx >= 0)
        {
            _signals[idx]._state = 0; // QnSignal.INACTIVE
        }
    }

    /// <summary>
    /// Counts down the active signals of the given scene by deltaTime; signals of other scenes keep
    /// their timeouts as they are. Only entries present when the call began are ticked and
    /// compacted; any added during the callbacks wait for the next call.
    /// </summary>
    public void ProcessSignals(string sceneName, MonoBehaviour target, float deltaTime)
    {
        int size = _signals.Count;

        for (int i = 0; i < size; i++)
        {
            QnSignal signal = _signals[i];

            if (signal._state == 1 && signal._sceneName.CompareTo(sceneName) == 0) // QnSignal.ACTIVE
            {
                signal._timeout -= deltaTime;
                if (signal._timeout <= 0.0f)
                {
                    // An empty parameter means the method is called through Invoke; otherwise it
                    // runs as a coroutine with the parameter. Either way the signal fires once and
                    // is then marked inactive.
                    if (signal._stringParam == string.Empty)
                    {
                        target.Invoke(signal._signalName, -1);
                    }
                    else
                    {
                        target.StartCoroutine(signal._signalName, signal._stringParam);
                    }

                    signal._state = 0; // QnSignal.INACTIVE
                }
            }
        }

        // Removes inactive entries in place. The index advances only when nothing was removed, so
        // the entry that shifts down is not skipped.
        int idx = 0;
        while (idx < size)
        {
            if (_signals[idx]._state == 0) // QnSignal.INACTIVE
            {
                _signals.RemoveAt(idx);
                size--;
            }
            else
            {
                idx++;
            }
        }
    }

    /// <summary>
    /// Returns true when no objective has this name, which is the case in which AddObjective adds
    /// it.
    /// </summary>
    bool CheckObjectiveDuplicate(string name)
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (_objectives[i].name == name)
            {
                return false;
            }
        }

        return true;
    }

    public void AddObjective(string name, int starCount, int time, int cash, Objective.ObjectiveType type, int imgId)
    {
        AddObjective(new Objective(name, starCount, time, cash, type, imgId));
    }

    /// <summary>
    /// Short form for a DIALOGUE objective with no time or cash.
    /// </summary>
    public void AddObjective(string name, int starCount, int imgId)
    {
        AddObjective(new Objective(name, starCount, 0, 0, Objective.ObjectiveType.DIALOGUE, imgId));
    }

    public void AddObjectiveInvestigation(string name, string location, string item, int imgId)
    {
        AddObjective(new Objective(name, location, item, imgId));
    }

    /// <summary>
    /// Short form for a TIMED objective that costs no stars.
    /// </summary>
    public void AddObjectiveTimed(string name, int time, int cash, int imgId)
    {
        AddObjective(new Objective(name, 0, time, cash, Objective.ObjectiveType.TIMED, imgId));
    }

    /// <summary>
    /// A name already present is ignored without notice, and the HUD objectives panel unfolds only
    /// when something was actually added.
    /// </summary>
    public void AddObjective(Objective ob)
    {
        if (CheckObjectiveDuplicate(ob.name))
        {
            _objectives.Add(ob);
            OnObjectiveAdded();
        }
    }

    /// <summary>
    /// True whenever the chapter being viewed differs from LastChapter; the two are not compared by
    /// size.
    /// </summary>
    public bool IsChapterComplete()
    {
        return _currentChapter != LastChapter;
    }

    public bool IsObjectiveComplete(string objectiveName)
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (_objectives[i].name == objectiveName)
            {
                if (_objectives[i].currentState == Objective.ObjectiveState.COMPLETED)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// These post-chapter types are the ones IsObjectiveActive shows only away from LastChapter.
    /// </summary>
    public bool IsPostObjective(Objective ob)
    {
        return ob.type == Objective.ObjectiveType.LAST_CHAPTER
            || ob.type == Objective.ObjectiveType.STAR_EXCHANGE_CASH
            || ob.type == Objective.ObjectiveType.STAR_EXCHANGE_ENERGY
            || ob.type == Objective.ObjectiveType.PHOTO_PUZZLE;
    }

    /// <summary>
    /// Returns the active objective at position skip (zero-based) among the active ones, or null if
    /// there are fewer. For example, skip 1 with active A and B returns B.
    /// </summary>
    public Objective GetActiveObjective(int skip)
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (IsObjectiveActive(_objectives[i]))
            {
                if (skip == 0)
                {
                    return _objectives[i];
                }

                skip--;
            }
        }

        return null;
    }

    /// <summary>
    /// Normal objectives count as active while not completed and while CurrentChapter equals
    /// LastChapter. Post objectives count as active on any other chapter, whatever their state,
    /// except a photo puzzle already finished for CurrentChapter.
    /// </summary>
    public bool IsObjectiveActive(Objective o)
    {
        return (o.currentState != Objective.ObjectiveState.COMPLETED
            && _currentChapter == LastChapter && !IsPostObjective(o))
            || (IsPostObjective(o) && _currentChapter != LastChapter
            && !(o.type == Objective.ObjectiveType.PHOTO_PUZZLE && photoPuzzleComplete[CurrentChapter]));
    }

    /// <summary>
    /// Returns the live list, so callers' changes affect what is saved.
    /// </summary>
    public List<Objective> GetObjectives()
    {
        return _objectives;
    }

    public int GetActiveObjectiveCount()
    {
        int cnt = 0;
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (IsObjectiveActive(_objectives[i]))
            {
                cnt++;
            }
        }

        return cnt;
    }

    private void OnObjectiveAdded()
    {
        TPlainSingleton<QnHudController>.Instance.UnfoldObjectivesInfo();
    }

    /// <summary>
    /// Acts on the first objective with this name only. pendingAction must be set, because its id
    /// goes into the signal.
    /// </summary>
    public void CompleteObjective(string name, QnObjective objectiveRef)
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (_objectives[i].name == name)
            {
                // Chapter 3 gives the event name "ObjectiveCompleted_03", with the objective name
                // as the only key.
                string analyticsEventName = "ObjectiveCompleted_" + _currentChapter.ToString("D2");
                Dictionary<string, object> data = new Dictionary<string, object>();

                data.Add(name, 0);
                Analytics.CustomEvent(analyticsEventName, data);

                _objectives[i].SetState(Objective.ObjectiveState.COMPLETED);
                // SpendStars returns the delay stored in switchDelay.
                switchDelay = TPlainSingleton<QnHudController>.Instance.SpendStars(_objectives[i].starCount, objectiveRef);

                // Sends "OnActionComplete" at once to the case-map scene of the current chapter;
                // ProcessSignals delivers it when that scene processes its signals.
                Signal(GetCaseMapLevel(_currentChapter.ToString("D2")), "OnActionComplete", 0.00f, pendingAction.id);

                break;
            }
        }
    }

    /// <summary>
    /// True if an objective that is in progress or whose timer has finished can be paid from the
    /// HUD's stars, is not a post objective, and the latest chapter is being viewed.
    /// </summary>
    public bool CheckIfAnyObjectiveSolvable()
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            if (_objectives[i].currentState == Objective.ObjectiveState.IN_PROGRESS
                || _objectives[i].currentState == Objective.ObjectiveState.TIMER_FINISHED)
            {
                if (_objectives[i].starCount <= TPlainSingleton<QnHudController>.Instance.Stars
                    && !IsPostObjective(_objectives[i])
                    && CurrentChapter == LastChapter)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// An empty id falls back to the current chapter, so chapter 3 gives "03". The result is the
    /// first scene starting with "03_00", or null if none does.
    /// </summary>
    public string GetCaseMapLevel(string caseId = "")
    {
        if (caseId == string.Empty)
        {
            caseId = _currentChapter.ToString("D2");
        }

        caseId += "_00";

        for (int i = 0; i < TGlobalSingleton<QnGame>.Instance._scenes.Count; i++)
        {
            if (TGlobalSingleton<QnGame>.Instance._scenes[i].StartsWith(caseId))
            {
                return TGlobalSingleton<QnGame>.Instance._scenes[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the values by their name field instead of using the key; every path that adds to
    /// locations here uses the name as the key.
    /// </summary>
    public QnLocationInfo GetLocationByName(string name)
    {
        foreach (KeyValuePair<string, QnLocationInfo> entry in locations)
        {
            if (entry.Value.name == name)
            {
                return entry.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// The check flags are consumed when the app gets focus back. Each follow reward is granted
    /// only once, guarded by its claimed flag, and the game globals are saved right after.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            if (checkFacebookFollowBg)
            {
                checkFacebookFollowBg = false;

                if (!_followBgClaimed)
                {
                    _followBgClaimed = true;

                    TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.MAGNET, 5);
                    TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation();
                    TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.MAGNET, 5);

                    TGlobalSingleton<QnShop>.Instance.UpdateFacebookButtons();
                    TGlobalSingleton<QnGame>.Instance._saveManager.SaveGameGlobals();
                }
            }

            if (checkFacebookFollowGame)
            {
                checkFacebookFollowGame = false;

                if (!_followGameClaimed)
                {
                    _followGameClaimed = true;

                    TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.HINT, 5);
                    TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation();
                    TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.HINT, 5);

                    TGlobalSingleton<QnShop>.Instance.UpdateFacebookButtons();
                    TGlobalSingleton<QnGame>.Instance._saveManager.SaveGameGlobals();
                }
            }

            if (checkRate)
            {
                checkRate = false;

                // Unlike the follow rewards, the rate reward has no claimed check, so every time
                // checkRate is set and focus returns it grants 50 energy.
                _rateAppClaimed = true;

                TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.ENERGY, 50);
                TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation();
                TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.ENERGY, 50);

                TGlobalSingleton<QnShop>.Instance.UpdateRateButton();
                TGlobalSingleton<QnGame>.Instance._saveManager.SaveGameGlobals();
            }
        }
    }

    /// <summary>
    /// Grants the same reward as the focus path when liked is true, but does not check the claimed
    /// flag or save the globals.
    /// </summary>
    private void UserLikeCallbackBg(bool liked)
    {
        if (liked)
        {
            _followBgClaimed = true;

            TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.MAGNET, 5);
            TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation();
            TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.MAGNET, 5);

            TGlobalSingleton<QnShop>.Instance.UpdateFacebookButtons();
        }
    }

    private void UserLikeCallbackGame(bool liked)
    {
        if (liked)
        {
            _followGameClaimed = true;

            TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.HINT, 5);
            TPlainSingleton<QnHudController>.Instance.ShowRewardAnimation();
            TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.HINT, 5);

            TGlobalSingleton<QnShop>.Instance.UpdateFacebookButtons();
        }
    }

    public bool FacebookBgFollowClaimed()
    {
        return _followBgClaimed;
    }

    public bool FacebookGameFollowClaimed()
    {
        return _followGameClaimed;
    }
}
