/*
 * Runs the game's heads-up display as one singleton component, with inspector references to the
 * menu, hidden-object (HO), dialog, tutorial, loading and video panels. It also holds the player's
 * energy, coins, hints, magnets and per-chapter stars and photo pieces, and rewrites their labels
 * whenever a value changes. Energy refills through a repeating one-second timer that adds a point
 * every 120 seconds up to the cap. Serialize and Deserialize write and read these values in one
 * fixed order, and on load credit energy earned while the game was closed. Many dialogs share one
 * dimmed backdrop that holds an optional click action: opening paths call AssignBlackBackAction
 * and closing paths call HideBlackBack. HO play is paused and resumed through the HO bar countdown
 * and the magnet, and scene scripts are told about events through SendMessage.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// One instance is reached through TPlainSingleton; QnSerializable supplies the
/// Serialize/Deserialize pair that persists the currency and timer state.
/// </summary>
public class QnHudController : TPlainSingleton<QnHudController> , QnSerializable
{
	/// <summary>
	/// Fallback screen point that SpendStar flies the star toward when no objective is given.
	/// </summary>
	public QnElement center;
	[Header("Top menu")]
	public GameObject[] _mainMenu;
	/// <summary>
	/// Its _destination is the scene ExitHO switches to; SetBackPortal writes it and
	/// ActivateBackPortal clicks it.
	/// </summary>
	public QnHudPortal _backPortal;
	public QnElement _bottomLeftCircle;
	public QnElement _avatar;
	public QnElement _starsHolder;

	[Header("HO menu")]
	public TextMeshProUGUI[] _hoItems;
	/// <summary>
	/// Silhouette slots, paired by index with _hoItems, so UpdateHoItem animates both lists with
	/// one loop index.
	/// </summary>
	public QnElement[] _hoSilItems;
	/// <summary>
	/// Every object in this array is switched on by ShowHOHUD; HideHOHUD switches off only the ones
	/// that are active.
	/// </summary>
	public GameObject[] _ho;
	public QnElement _hoDefault;
	public QnElement _hoSilouette;
	public QnElement _hoCollectionFrame;
	public QnElement _hoCollectionText;
	public QnElement _hoCollectionCountText;
	/// <summary>
	/// Visible only while the energy timer runs; UpdateEnergy shows it and StopEnergyTimer hides
	/// it.
	/// </summary>
	public GameObject _timerHolder;
	/// <summary>
	/// Shared dim backdrop behind dialogs; whether it is up is tracked by _blackBackActive, not by
	/// the element's own state.
	/// </summary>
	public QnElement _blackBack;
	public QnElement _hoScoreInfo;
	public QnElement _blackFade;

	[Header("Objectives menu")]
	public QnElement _objectiveInfo;
	public QnElement _objectiveInfoEvent;
	
	[Header("Settings menu")]
	public QnElement _settings;
	public QnElement _mainSettingsMenu;
	public QnElement _languageMenu;
	public QnElement _facebookBtn;
	public QnElement _facebookBtnText;
	public QnElement _objectivesArrow;

	public QnElement _hoBarHolder;

	public QnElement _magnet;
	public QnElement _magnetCollider;
	public QnElement _hoPausedMenu;
	public QnElement _hoScoreText;

	public QnElement _hoSearch;
	public QnElement _hoSearchBack;

	[Header("Out of stuff")]
	public QnElement _outOfStuff;
	public QnElement _energyAnim;
	public QnElement _energyAnimIcon;
	public QnElement _energyAnimValue;
	public QnElement _hoMiss;
	public QnElement _sceneCompleted;
	public QnElement _clueHand;
	public QnElement _outOfHelp;
	public QnElement _dailyReward;
	[Header("Reward animation")]
	public QnElement _rewardAnimation;
	/// <summary>
	/// Stored by ShowRewardAnimation and invoked at most once by HideRewardAnimation, which then
	/// clears it.
	/// </summary>
	private Action onRewardAnimationHide;
	[Header("Out of help")]
	public Sprite[] _outOfHelpImages;
	public QnElement _outOfHelpImage;
	public QnElement _outOfHelpText;

	[Header("Tutorial")]
	public QnElement _tutorialArrow;
	public QnElement _tutorialCircles;
	
	public QnElement _tutorialBox;
	public QnElement _tutorialBoxText;

	public QnElement _tutorialBoxLarge;
	public QnElement _tutorialBoxLargeText;

	public QnElement _tutorialHintPh;
	public QnElement _tutorialMagnetPh;
	public QnElement _tutorialMissclickPh;
	public QnElement _tutorialItemsFastCollectingPh;

	[Header("Notify dialog")]
	public QnElement _notifyDialog;
	public QnElement _notifyDialogButton;
	public QnElement _notifyDialogButtonText;
	public QnElement _notifyDialogText;
	public QnElement _notifyDialogBack;
	public QnElement _notifyDialogLoading;

	[Header("HO clue")]
	public QnElement _hoClueWindow;
	public QnElement _hoClueWindowItem;
	public QnElement _hoClueWindowTitle;

	public QnElement _hoFlyawayHolder;
	[Header("Loading")]
	public QnElement _loading;
	public QnElement _loadingBarFill;
	public QnElement _loadingTips;
	public QnElement _loadingBar;
	public QnElement _collectionFlyawayTarget;

	[Header("Unlock location")]
	public QnElement _unlockLocationDialog;
	public QnElement _unlockLocationDialogText;
	public QnElement _unlockLocationDialogImage;

	[Header("New chapter")]
	public QnElement _newChapterScreen;
	public QnElement _newChapterScreenAnim;
	public QnElement _newChapterLocked;
	public QnElement _newChapterUnlocked;
	public QnElement _newChapterWeeks;
	public QnElement _newChapterDays;
	public QnElement _newChapterTime;
	public QnElement _newChapterPrice;
	public QnElement _newChapterFbShare;
	public QnElement _newChapterThumbnail;
	public QnElement _newChapterText;
	public QnElement _newChapterTitleText;

	[Header("Question dialog")]
	public QnElement _questionDialog;
	public QnElement _questionDialogText;
	public QnElement _questionDialogYes;
	public QnElement _questionDialogNo;

	public QnElement _gpgButton;
	public QnElement _gpgButtonText;

	public QnElement _outOfHelpShopItem;

	[Header("Instructions")]
	public QnElement _instructions;
	public QnElement _payOrWaitInstruction;

	[Header("Reward window")]
	public QnElement _rewardWindow;
	public QnElement _rewardWindowTitle;
	public QnElement _rewardWindowRewardItem;

	public QnElement _hoMagnetTutorial;

	public QnElement _hoZoomInTut;
	public QnElement _hoZoomOutTut;
	public QnElement _hoZoomScroll;

	public QnElement _hoZoomInTutMouse;
	public QnElement _hoZoomOutTutMouse;
	public QnElement _hoZoomMoveMouse;


	[Header("Special offer")]
	public QnElement _specialOffer;
	public QnElement _specialOfferButton;
	public QnElement _specialOfferCountdown;

	public QnElement _scrambleTutorial;

	public QnElement _freeGiftButton;

	public QnElement _watchVideoButton;
	public QnElement _spinningWheelButton;

	[Header("Star spend")]
	public QnElement _starSpendHolder;
	public QnElement _starSpendStar;

	[Header("Video")]
	public QnElement _video;
	public VideoPlayer _videoPlayer;
	public VideoClip[] _videoClips;

	[Header("Spinning Wheel")]
	public QnElement _spinningWheelWindow;

	[Header("Exit game")]
	public QnElement _areYouSureDialog;
	public QnElement _exitButton;

	[Header("Black notification")]
	public QnElement _blackNotificationBar;
	public TextMeshProUGUI _blackNotificationText;

	[Header("To be continued")]
	public QnElement toBeContinuedScreen;

	public Sprite _latestChapterThumbnail;
	/// <summary>
	/// Stars per chapter, read and written at index CurrentChapter - 1; only the first LastChapter
	/// slots are saved and loaded.
	/// </summary>
	private readonly int[] _starsValue = new int[100];
	/// <summary>
	/// Photo pieces per chapter, with the same indexing as _starsValue; the PhotoPiece setter
	/// ignores values above 6.
	/// </summary>
	private readonly int[] _photoPieceValue = new int[100];

	public Sprite _starExchangeEnergy;
	public Sprite _starExchangeCash;
	public Sprite _photoPiece;

	public enum HoItemState
	{
		VISIBLE,
		FOUND
	}

	public enum SpendType
	{
		ENERGY,
		CASH,
		STAR
	}

	/// <summary>
	/// These four fields are tab/item pairs that ShowOutOfHelp passes to QnShop.GetShopItem to pick
	/// the offer shown for hints or magnets.
	/// </summary>
	public int _outOfHelpHintTab;
	public int _outOfHelpHintItem;
	public int _outOfHelpMagnetTab;
	public int _outOfHelpMagnetItem;

	public Image _energyBarFill;

	public QnHoBar _hoBar;
	public QnHint _hint;
	public QnMagnet _qnMagnet;
	public QnObjectiveInfo _objectives;
	public QnShop _shop;

	/// <summary>
	/// Indexed by the integer value of QnObjective.ObjectiveIcon in GetObjectiveIcon.
	/// </summary>
	public Sprite[] _objectiveIcons;
	/// <summary>
	/// Indexed by the integer value of SpendType in PlaySpendAnim: ENERGY 0, CASH 1, STAR 2.
	/// </summary>
	public Sprite[] _spendTypeImages;

	public QnToggle _musicToggle;
	public QnToggle _sfxToggle;
	public QnToggle _cellularDataToggle;
	public TextMeshProUGUI _energy;
	public TextMeshProUGUI _coins;
	public TextMeshProUGUI _time;
	public TextMeshProUGUI _stars;
	public TextMeshProUGUI _hintText;
	public TextMeshProUGUI _magnetText;
	public TextMeshProUGUI _magnetCountdownText;

	public QnElement _hintMarker;
	public ParticleSystem _hintParticles;
	public ParticleSystem _hintParticlesPuff;
	/// <summary>
	/// Cached once in Awake; setting enabled on this module switches emission of _hintParticles on
	/// or off.
	/// </summary>
	private ParticleSystem.EmissionModule _hintParticlesEmission;

	public Canvas _canvas;
	/// <summary>
	/// Starts true; Unfold sets it false and Fold sets it true, and it picks which clip Toggle and
	/// UpdateObjectives use.
	/// </summary>
	private bool _objectivesInfoFolded = true;
	public bool magnetActive;
	/// <summary>
	/// World position that ActivateMagnet converts to a canvas position for the magnet icon; it is
	/// also the finger-follow resting point.
	/// </summary>
	private Vector3 _magnetStartPosition = new Vector3(0f,2.5f,-4f);
	/// <summary>
	/// 90 by 90 box that CalculateSilouetteSpriteSize fits silhouette sprites into.
	/// </summary>
	private Vector2 _hoSilouetteSize = new Vector2(90,90);
	
#region Hard coded values.
	[HideInInspector]
	private string[] _fontsNames = new string[] {"BebasNeue Regular SDF" ,"BebasNeue Regular SDF" };
	/// <summary>
	/// Only as many slots as _fontsNames has entries are filled by Awake; the rest keep whatever
	/// the inspector assigned.
	/// </summary>
	public TMP_FontAsset[] _fonts = new TMP_FontAsset[5];
#endregion

	/// <summary>
	/// Writes go through UpdateEnergy, so the label, the bar, the refill timer and the notification
	/// all follow the new value.
	/// </summary>
	public int Energy
	{
		get
		{
			return _energyValue;
		}
		set
		{
			UpdateEnergy(value);
		}
	}

	/// <summary>
	/// Stores the value and rewrites the label without any range check; Magnet and Coins work the
	/// same way.
	/// </summary>
	public int Hint
	{
		get
		{
			return _hintValue;
		}
		set
		{
			_hintValue = value;
			_hintText.text = _hintValue.ToString();
		}
	}

	public int Coins
	{
		get
		{
			return _coinsValue;
		}
		set
		{
			_coinsValue = value;
			_coins.text = _coinsValue.ToString();
		}
	}

	public int Magnet
	{
		get
		{
			return _magnetValue;
		}
		set
		{
			_magnetValue = value;
			_magnetText.text = _magnetValue.ToString();
		}
	}

	/// <summary>
	/// Values in effect before a save is loaded; Awake sets coins back to 30 before pushing the
	/// labels.
	/// </summary>
	private int _hintValue = 15;
	private int _magnetValue = 5;
	private int _coinsValue = 30;
	private int _energyValue;

	private int _maxEnergy;
	/// <summary>
	/// Seconds left until the next energy point; EnergyTimer counts it down from ENERGY_TIMER_STEP
	/// and Deserialize shifts it by the time spent away.
	/// </summary>
	private int _energyTimerValue;
	/// <summary>
	/// Seconds per regenerated energy point; both the live timer and the offline catch-up divide by
	/// it.
	/// </summary>
	private const int ENERGY_TIMER_STEP = 120;
	private bool _energyTimerActive;
	/// <summary>
	/// Reused by EnergyTimer each second to build the "m:ss" label.
	/// </summary>
	private StringBuilder _energyStringBuilder = new StringBuilder();

	/// <summary>
	/// Run by BlackBackClick; HideBlackBack sets it to null, so each assigned action fires at most
	/// once.
	/// </summary>
	private Action _blackBackAction;
	/// <summary>
	/// Set by ShowRewardWindow and run once by HideRewardWindow.
	/// </summary>
	private Action _rewardWindowCloseAction;
	private bool _blackBackActive;
	private int _hoScore;
	private int _accuracyScore;
	private int _timeScore;
	private int _baseScore;
	private int _previousHoStars;
	/// <summary>
	/// Children of _hoFlyawayHolder collected in Awake and handed out in turn by GetFlyaway.
	/// </summary>
	private GameObject[] _hoFlyaways;
	/// <summary>
	/// One-based cursor into _hoFlyaways; 0 means nothing handed out yet.
	/// </summary>
	private int _lastFlyaway;
	private bool _dailyRewardAnimation;
	private bool _shopRewardAnimation;
	private bool _outOfHelpRewardAnimation;
	/// <summary>
	/// While true, HideBlackBack leaves the backdrop up; set by ShowZoomInTutorial and cleared by
	/// HideZoomScrollTutorial and EnterLocation.
	/// </summary>
	private bool _keepBlackBack;
	/// <summary>
	/// Stops ExitGame from opening the exit dialog a second time while it is already up.
	/// </summary>
	private bool _exitDialogShown;

	[HideInInspector]
	public bool green;
	[HideInInspector]
	public bool scrollTutorial;

	/// <summary>
	/// Non-null while the login connection check runs; LoginFacebook starts no new check until its
	/// callback sets this back to null.
	/// </summary>
	private Coroutine _connectionRoutine;
	/// <summary>
	/// Makes BlackNotification_Show drop new messages until BlackNotification_Hide runs.
	/// </summary>
	private bool showingBlackNotification;
	/// <summary>
	/// Counts UpdateLoadingBar calls since the last ShowLoading or ResetLoadingBar.
	/// </summary>
	private int loadingStep;

	/// <summary>
	/// Changing the cap redraws through UpdateEnergy, so raising it above the current energy can
	/// start the refill timer.
	/// </summary>
	public int MaxEnergy {
		get {
			return _maxEnergy;
		}
		set
		{
			_maxEnergy = value;
			UpdateEnergy(_energyValue);
		}
	}

	public bool EnergyTimerActive
	{
		get
		{
			return _energyTimerActive;
		}
	}

	public int PreviousHoStars
	{
		get
		{
			return _previousHoStars;
		}
		set
		{
			_previousHoStars = value;
		}
	}

	/// <summary>
	/// Reads and writes the current chapter's slot; with CurrentChapter 0 or below, reads give 0
	/// and writes are dropped. Example: CurrentChapter 3 uses _starsValue[2].
	/// </summary>
	public int Stars
	{
		get
		{
			if (TGlobalSingleton<QnGlobals>.Instance.CurrentChapter > 0)
			{
				return _starsValue[TGlobalSingleton<QnGlobals>.Instance.CurrentChapter - 1];
			}
			return 0;
		}
		set
		{
			if (TGlobalSingleton<QnGlobals>.Instance.CurrentChapter > 0)
			{
				_starsValue[TGlobalSingleton<QnGlobals>.Instance.CurrentChapter - 1] = value;
			}
		}
	}


	/// <summary>
	/// Same per-chapter slot rule as Stars; on top of that, a write above 6 is dropped and the old
	/// value stays.
	/// </summary>
	public int PhotoPiece
	{
		get
		{
			if (TGlobalSingleton<QnGlobals>.Instance.CurrentChapter > 0)
			{
				return _photoPieceValue[TGlobalSingleton<QnGlobals>.Instance.CurrentChapter - 1];
			}
			return 0;
		}
		set
		{
			if (TGlobalSingleton<QnGlobals>.Instance.CurrentChapter > 0 && value <= 6)
			{
				_photoPieceValue[TGlobalSingleton<QnGlobals>.Instance.CurrentChapter - 1] = value;
			}
		}
	}

	public QnHudController()
	{
	}

	/// <summary>
	/// Sets up cached particle state and fonts, collects the flyaway objects, zeroes stars, pushes
	/// starting values into the labels, then subscribes to video-end and scene-load events.
	/// </summary>
	private void Awake()
	{
		_blackNotificationBar.Deactivate();

		_hintParticlesEmission = _hintParticles.emission;
		_timerHolder.SetActive(false);
		
		toBeContinuedScreen.Hide(0.0f, true);

		for (int i = 0; i < _fontsNames.Length; i++)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Fonts/");
			sb.Append(_fontsNames[i]);
			sb.Append("/");
			sb.Append(_fontsNames[i]);
			_fonts[i] = Resources.Load<TMP_FontAsset>(sb.ToString());
		}

		// The array is sized from the child count at this moment; children added later are not
		// collected.
		_hoFlyaways = new GameObject[_hoFlyawayHolder.transform.childCount];
		for (int i = 0; i < _hoFlyawayHolder.transform.childCount; i++)
		{
			_hoFlyaways[i] = _hoFlyawayHolder.transform.GetChild(i).gameObject;
			_hoFlyaways[i].transform.localScale = Vector3.one;
		}
		for (int i = 0; i < _starsValue.Length; i++)
		{
			_starsValue[i] = 0;
		}
		_coinsValue = 30;
		// Here energy and the cap are both 0, so the test 0 < 0 fails and no refill timer starts
		// until a save is loaded or MaxEnergy is set.
		UpdateEnergy(_energyValue);
		UpdateCoins(_coinsValue);
		UpdateStarsCount();

		// When a cutscene clip reaches its end, _videoPlayer_loopPointReached hands control back
		// to the scene.
		_videoPlayer.loopPointReached += _videoPlayer_loopPointReached;
		// Each scene load closes the exit dialog and shows the exit button only on the main menu.
		SceneManager.sceneLoaded += SceneWasLoaded;
		
		_facebookBtn.Hide(0.0f, true);

	}

	/// <summary>
	/// Pauses the player on its last frame and calls OnCutsceneComplete on the current scene script
	/// with the default send option, which expects a receiver.
	/// </summary>
	private void _videoPlayer_loopPointReached(VideoPlayer source) 
	{
		_videoPlayer.Pause();
		TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("OnCutsceneComplete");
	}

	/// <summary>
	/// Hands out flyaway objects round-robin. Example with 3 children: successive calls return
	/// indices 0, 1, 2, then the cursor passes 3, wraps to 1 and returns index 0 again.
	/// </summary>
	public GameObject GetFlyaway()
	{
		_lastFlyaway++;
		// The bound is the holder's live child count, while the array was sized in Awake.
		if (_lastFlyaway > _hoFlyawayHolder.transform.childCount)
		{
			_lastFlyaway = 1;
		}

		return _hoFlyaways[_lastFlyaway - 1];
	}

	/// <summary>
	/// The field order here must match Deserialize exactly: cap, coins, stars and then photo pieces
	/// for LastChapter chapters, energy, timer flag, timer seconds, UTC timestamp, hints, magnets.
	/// </summary>
	public void Serialize(int version, QnBinaryWriter writer)
	{
		writer.WriteInt(_maxEnergy);
		writer.WriteInt(_coinsValue);
		for (int i = 0; i < TGlobalSingleton<QnGlobals>.Instance.LastChapter; i++)
		{
			writer.WriteInt(_starsValue[i]);
		}
		for (int i = 0; i < TGlobalSingleton<QnGlobals>.Instance.LastChapter; i++)
		{
			writer.WriteInt(_photoPieceValue[i]);
		}
		writer.WriteInt(_energyValue);
		writer.WriteBool(_energyTimerActive);
		writer.WriteInt(_energyTimerValue);
		// Saves the current UTC time in the sortable yyyy-MM-ddTHH:mm:ss form; Deserialize
		// measures time spent away from it.
		writer.WriteString(DateTime.UtcNow.ToString("s"));
		writer.WriteInt(_hintValue);
		writer.WriteInt(_magnetValue);
	}

	/// <summary>
	/// Reads fields in the order Serialize writes them; LastChapter must equal its value at save
	/// time, or every later field is read from the wrong position.
	/// </summary>
	public void Deserialize(int version, QnBinaryReader reader)
	{
		_maxEnergy = reader.ReadInt();
		_coinsValue = reader.ReadInt();
		UpdateCoins(_coinsValue);
		for (int i = 0; i < TGlobalSingleton<QnGlobals>.Instance.LastChapter; i++)
		{
			_starsValue[i] = reader.ReadInt();
		}
		for (int i = 0; i < TGlobalSingleton<QnGlobals>.Instance.LastChapter; i++)
		{
			_photoPieceValue[i] = reader.ReadInt();
		}
		UpdateStarsCount();
		_energyValue = reader.ReadInt();
		// The saved flag only decides whether offline catch-up runs; whether the timer runs
		// afterward is decided by UpdateEnergy at the end.
		bool energyTimerActive = reader.ReadBool();
		_energyTimerValue = reader.ReadInt();
		string lastEnergyTimeCheck = reader.ReadString();
		_hintValue = reader.ReadInt();
		_magnetValue = reader.ReadInt();
		_hintText.text = _hintValue.ToString();
		_magnetText.text = _magnetValue.ToString();

		if (energyTimerActive)
		{
			DateTime now = DateTime.UtcNow;
			// The timestamp is written in the sortable "s" form, which parses under any culture; an
			// older save's culture text parses under the culture it was written in.
			DateTime lastTimeCheck = DateTime.Parse(lastEnergyTimeCheck);
			int timePassedSinceLastTimeCheck = (int)(now - lastTimeCheck).TotalSeconds;
			// Example: away 300 s with 50 s left on the timer. Gained = 300 / 120 = 2 and
			// remainder = 60, so timeFromTick = 50 - 60 = -10, which adds one more point and
			// leaves 120 - 10 = 110 s on the timer, 3 points in all.
			int energyGained = timePassedSinceLastTimeCheck / ENERGY_TIMER_STEP;
			int timePassedSinceLastEnergyTick = timePassedSinceLastTimeCheck % ENERGY_TIMER_STEP;
			int timeFromTick = _energyTimerValue - timePassedSinceLastEnergyTick;
			if (timeFromTick <= 0)
			{
				_energyValue++;
				_energyTimerValue = ENERGY_TIMER_STEP + timeFromTick;
			}
			else
			{
				// Example: away 130 s with 100 s left. Gained = 1 and remainder = 10, so
				// timeFromTick = 90 stays positive; the timer drops to 90 s and only 1 point is
				// added.
				_energyTimerValue = _energyTimerValue - timePassedSinceLastEnergyTick;
			}
			_energyValue += energyGained;
			if (_energyValue >= _maxEnergy)
			{
				// At the cap the countdown is zeroed, so a later drop below the cap restarts it
				// from a full 120 s.
				_energyTimerValue = 0;
			}
			// Gains can overshoot the cap; clamping keeps energy within 0.._maxEnergy before the
			// bar is redrawn.
			_energyValue = Mathf.Clamp(_energyValue, 0, _maxEnergy);
		}

		// Redraws the label and the bar, and restarts the refill timer if energy is still below
		// the cap.
		UpdateEnergy(_energyValue);
	}

	/// <summary>
	/// Fades the bar in before starting the countdown; HideHoBar stops the countdown first and then
	/// fades out.
	/// </summary>
	public void StartHoBarCountdown()
	{
		_hoBarHolder.GroupFadeIn(0.3f, 1f, -1f);
		_hoBar.StartCountdown();
	}

	public void HideHoBar()
	{
		_hoBar.StopCountdown();
		_hoBarHolder.GroupFadeOut(0.3f, 0f);
	}

	/// <summary>
	/// Adds one star to the current chapter only; with no current chapter the write is dropped and
	/// the label shows 0.
	/// </summary>
	public void IncreaseTotalStarsCount()
	{
		Stars++;
		UpdateStarsCount();
	}

	public void UpdateStars(int value)
	{
		Stars = value;
		UpdateStarsCount();
	}

	public void UpdateStarsCount()
	{
		_stars.text = Stars.ToString();
	}

	public void SetBackPortal(string sceneName)
	{
		_backPortal._destination = sceneName;
	}

	/// <summary>
	/// Linear search bounded by both arrays; returns null when no name matches.
	/// </summary>
	public TMP_FontAsset GetFontObject(string fontName)
	{
		for (int i = 0; i < _fontsNames.Length && i < _fonts.Length; i++)
		{
			if (_fontsNames[i].CompareTo(fontName) == 0)
				return _fonts[i];
		}
		return null;
	}

	/// <summary>
	/// Shows the main menu, hides the HO panels and the back portal, and puts the avatar back.
	/// ShowStarterPackButton then clears the backdrop and deactivates the special offer panel, and
	/// the gift, video and wheel buttons are refreshed.
	/// </summary>
	public void ShowMainMenuHUD()
	{
		foreach (GameObject go in _mainMenu)
		{
			if (go == null)
				continue;

			go.SetActive(true);
		}
		HideHOHUD();
		HidePortal();
		ShowAvatar();


		ShowStarterPackButton();
		ShowFreeGiftButton();
		ShowWatchVideoButton();
		ShowSpinningWheelButton();
	}

	public void ShowStarterPackButton()
	{
		HideBlackBack();
		_specialOffer.Deactivate();
	}

	public void ShowFreeGiftButton()
	{
		// Uses local time against LastInvite: 30 hours after the last invite the button shows; 10
		// hours after, it is hidden at once.
		if ((DateTime.Now - TGlobalSingleton<QnGlobals>.Instance.LastInvite).TotalHours >= 24)
		{
			_freeGiftButton.Show(1f);
		}
		else
		{
			_freeGiftButton.Hide(0f, true);
		}
	}

	public void ShowWatchVideoButton()
	{
		_watchVideoButton.Show(1f);
	}
	
	public void ShowSpinningWheelButton()
	{
		_spinningWheelButton.Show(1f);
	}

	public void ShowVideoAd()
	{
		TGlobalSingleton<QnShop>.Instance.WatchVideo();
	}

	public void ShowStarsHolder()
	{
		_starsHolder.Show(1.0f);
	}

	public void HideStarsHolder()
	{
		_starsHolder.Hide(0.0f);
	}

	/// <summary>
	/// Deactivates only what is active, and hides the four side buttons at once if they are shown.
	/// </summary>
	public void HideMainMenuHUD()
	{
		foreach (GameObject go in _mainMenu)
		{
			if (go == null)
				continue;

			if (go.activeInHierarchy)
				go.SetActive(false);
		}
		if (_specialOfferButton.gameObject.activeInHierarchy)
		{
			_specialOfferButton.Hide(0f, true);
		}
		if (_watchVideoButton.gameObject.activeInHierarchy)
		{
			_watchVideoButton.Hide(0f, true);
		}
		if (_freeGiftButton.gameObject.activeInHierarchy)
		{
			_freeGiftButton.Hide(0f, true);
		}
		if (_spinningWheelButton.gameObject.activeInHierarchy)
		{
			_spinningWheelButton.Hide(0f, true);
		}
	}

	/// <summary>
	/// Writes the item text, scrambled for scrambled locations, and replays the slot's anim_03 clip
	/// only if the slot is visible.
	/// </summary>
	public void SetHoItem(int index, string name)
	{
		UpdateHoItemTextRoutine(_hoItems[index], name);
		if (_hoItems[index].gameObject.activeInHierarchy)
		{
			_hoItems[index].transform.parent.GetComponent<Animator>().Play("anim_03");
		}
	}

	/// <summary>
	/// The clip starts before the sprite changes; the slot is then resized to fit the silhouette
	/// box.
	/// </summary>
	public void SetHoSilItem(int index, Sprite sprite)
	{
		if (_hoSilItems[index].gameObject.activeInHierarchy)
		{
			_hoSilItems[index].transform.parent.GetComponent<Animator>().Play("anim_03");
		}
		_hoSilItems[index]._image.sprite = sprite;
		_hoSilItems[index]._image.rectTransform.sizeDelta = CalculateSilouetteSpriteSize(_hoSilItems[index]._image);
	}

	/// <summary>
	/// Scales the image's native size so its longer side fits the 90 by 90 box while keeping its
	/// shape. Example: native 180x60 gives fracW 2 and fracH 0.67, so both sides are divided by 2,
	/// giving 90x30. A 45x30 sprite is divided by 0.5 and grows to 90x60.
	/// </summary>
	private Vector2 CalculateSilouetteSpriteSize(Image original)
	{
		float heightContainer = _hoSilouetteSize.y;
		float widthContainer = _hoSilouetteSize.x;
		// SetNativeSize changes sizeDelta first, and the ratios below are read from that native
		// size.
		original.SetNativeSize();
		float heightOriginal = (original.rectTransform.sizeDelta.y);
		float fracH = heightOriginal / heightContainer;
		float widthOriginal = (original.rectTransform.sizeDelta.x);
		float fracW = widthOriginal / widthContainer;
		float divisor = -1f;
		if (fracW > fracH)
		{
			divisor = fracW;
		}
		else
		{
			divisor = fracH;
		}
		return new Vector2(original.rectTransform.sizeDelta.x / divisor, original.rectTransform.sizeDelta.y / divisor);
	}

	/// <summary>
	/// Finds the first slot whose name matches. An empty next plays anim_02, with no replacement
	/// item; any other value plays anim_01. Both the text slot and the silhouette slot at that
	/// index animate when visible.
	/// </summary>
	public void UpdateHoItem(string name, string next, Sprite nextItemSprite)
	{
		for (int i = 0; i < _hoItems.Length; i++)
		{
			if (_hoItems[i].name == name)
			{
				if (next == string.Empty)
				{
					if (_hoItems[i].gameObject.activeInHierarchy)
					{
						_hoItems[i].transform.parent.GetComponent<Animator>().Play("anim_02");
					}
					if (_hoSilItems[i].gameObject.activeInHierarchy)
					{
						_hoSilItems[i].transform.parent.GetComponent<Animator>().Play("anim_02");
					}
				}
				else
				{
					if (_hoItems[i].gameObject.activeInHierarchy)
					{
						_hoItems[i].transform.parent.GetComponent<Animator>().Play("anim_01");
					}
					if (_hoSilItems[i].gameObject.activeInHierarchy)
					{
						_hoSilItems[i].transform.parent.GetComponent<Animator>().Play("anim_01");
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Unlike UpdateHoItem there is no break, so every slot with that name is renamed to next; the
	/// silhouette sprite changes only when a sprite is given.
	/// </summary>
	public void UpdateHoItemText(string name, string next, Sprite nextSprite)
	{
		for (int i = 0; i < _hoItems.Length; i++)
		{
			if (_hoItems[i].name == name)
			{
				UpdateHoItemTextRoutine(_hoItems[i], next);
				if (nextSprite)
				{
					UpdateHoItemSpriteRoutine(i, nextSprite);
				}
			}
		}
	}

	private void UpdateHoItemTextRoutine(TextMeshProUGUI textHolder, string text)
	{
		if (TGlobalSingleton<QnGlobals>.Instance.selectedLocation.type == QnGlobals.HoType.SCRAMBLED)
		{
			textHolder.text = QnUtil.ScrambleHoItemName(text);
		}
		else
		{
			textHolder.text = text;
		}
		// The object name always keeps the plain text, so name lookups keep working while the
		// visible text is scrambled.
		textHolder.name = text;
	}

	private void UpdateHoItemSpriteRoutine(int i, Sprite sprite)
	{
		_hoSilItems[i]._image.sprite = sprite;
		_hoSilItems[i]._image.rectTransform.sizeDelta = CalculateSilouetteSpriteSize(_hoSilItems[i]._image);
	}

	/// <summary>
	/// Converts the matching slot's canvas position into a world point for the flyaway; with no
	/// match it logs a warning and returns Vector3.zero.
	/// </summary>
	public Vector3 GetHoItemFlyawayPosition(string itemName)
	{
		for (int i = 0; i < _hoItems.Length; i++)
		{
			if (_hoItems[i].name == itemName)
			{
				return QnUtil.CalculatePositionFromRectTransformToTransform(_canvas, _hoItems[i].transform.position, Camera.main);
			}
		}
		Debug.LogWarning("Unable to find flyaway location for: " + itemName);
		return Vector3.zero;
	}

	public void ActivateBackPortal()
	{
		_backPortal.Click();
	}

	/// <summary>
	/// Swaps the main menu for the HO panels and shows the single list style for the location type:
	/// DEFAULT and SCRAMBLED share the word list. Other types leave all three list panels as they
	/// were.
	/// </summary>
	public void ShowHOHUD(QnGlobals.HoType type)
	{
		HideMainMenuHUD();
		for (int i = 0; i < _ho.Length; i++)
		{
			_ho[i].SetActive(true);
		}

		if (type == QnGlobals.HoType.DEFAULT || type == QnGlobals.HoType.SCRAMBLED)
		{
			_hoDefault.Show(1.0f);
			_hoSilouette.Hide(0f, true);
			_hoCollectionFrame.Hide(0f, true);
		}
		else if (type == QnGlobals.HoType.SILOUETTE)
		{
			_hoSilouette.Show(1.0f);
			_hoDefault.Hide(0f, true);
			_hoCollectionFrame.Hide(0f, true);
		}
		else if (type == QnGlobals.HoType.COLLECTION)
		{
			_hoCollectionFrame.Show(1.0f);
			_hoDefault.Hide(0f, true);
			_hoSilouette.Hide(0f, true);
		}

		// The bar stays hidden until StartHoBarCountdown fades it in.
		HideHoBar();

		// Hint and magnet start values are applied only once the HO tutorial is completed.
		if (TGlobalSingleton<QnGlobals>.Instance.hoTutorialCompleted)
		{
			_hint.SetStartHintValues();
			_qnMagnet.SetStartMagnetValues();
		}
	}

	public string GetHoItemAtIndex(int index)
	{
		return _hoItems[index].text;
	}

	public void HideHOHUD()
	{
		for (int i = 0; i < _ho.Length; i++)
		{
			if (_ho[i].activeInHierarchy)
			{
				_ho[i].SetActive(false);
			}
		}
	}

	public void HidePortal()
	{
		_backPortal.gameObject.SetActive(false);
	}

	public void ShowAvatar()
	{
		_avatar.gameObject.SetActive(true);
		_bottomLeftCircle.gameObject.SetActive(true);
	}

	/// <summary>
	/// Avatar and back portal take turns in the same corner; the circle stays on in both modes.
	/// </summary>
	public void ShowBackPortal()
	{
		_backPortal.gameObject.SetActive(true);
		_avatar.gameObject.SetActive(false);
		_bottomLeftCircle.gameObject.SetActive(true);
	}

	public void UpdateCoins(int val)
	{
		_coinsValue = val;
		_coins.text = _coinsValue.ToString();
	}

	/// <summary>
	/// Example: cap 20, energy 15, timer idle. The timer is set to 120 s if it was 0, EnergyTimer
	/// starts ticking each second, and a notification is scheduled (20 - 15) * 120 = 600 s ahead.
	/// While the timer already runs, a change reschedules nothing.
	/// </summary>
	public void UpdateEnergy(int value)
	{
		_energyValue = value;
		_energy.text = _energyValue.ToString() + "/" + _maxEnergy;
		// Clamp01 keeps the fill within 0..1 even if energy exceeds the cap; with _maxEnergy 0 the
		// division is float and yields NaN or infinity rather than throwing.
		float fill = Mathf.Clamp01((float)_energyValue / _maxEnergy);
		_energyBarFill.fillAmount = fill;
		if (_energyValue < _maxEnergy && !_energyTimerActive)
		{
			if (_energyTimerValue == 0)
			{
				_energyTimerValue = ENERGY_TIMER_STEP;
			}
			_energyTimerActive = true;
			_timerHolder.SetActive(true);
			// EnergyTimer is called by name, so renaming that method breaks the refill; the 0.0001
			// s start makes the first tick almost immediate.
			InvokeRepeating("EnergyTimer", 0.0001f, 1f);
			int timeFull = ((_maxEnergy - _energyValue) * ENERGY_TIMER_STEP);
			UTNotifications.Manager.Instance.ScheduleNotification(timeFull, TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_title"), TGlobalSingleton<QnGame>.Instance.GetLocalText("notification_text_energy"));
		}
		else if (_energyValue >= _maxEnergy && _energyTimerActive)
		{
			// Reaching the cap cancels the ticks; the remaining seconds stay in _energyTimerValue.
			StopEnergyTimer();
		}
	}

	/// <summary>
	/// When the cost exceeds current energy nothing changes and false is returned; on success the
	/// bar updates before the spend animation starts.
	/// </summary>
	public bool SpendEnergy(int value)
	{
		if (value <= _energyValue)
		{
			UpdateEnergy(_energyValue - value);
			PlaySpendAnim(SpendType.ENERGY, value);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same check as SpendEnergy, but the animation is queued before the coin label changes.
	/// </summary>
	public bool SpendCoins(int value)
	{
		if (value <= _coinsValue)
		{
			PlaySpendAnim(SpendType.CASH, value);
			UpdateCoins(_coinsValue - value);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 1 when a star-flight animation was started, 0 otherwise. A cost above the star count
	/// changes nothing; a cost of 0 passes the check but plays no animation.
	/// </summary>
	public float SpendStars(int value, QnObjective objective)
	{
		float starSpendTime = 0;
		if (value <= Stars)
		{
			if (value > 0)
			{
				SpendStar(objective);
				starSpendTime = 1f;
			}
			UpdateStars(Stars - value);
		}

		return starSpendTime;
	}

	/// <summary>
	/// Resets first if the marker is hidden, then fades it in over the target converted to canvas
	/// space, starts the hint cooldown and schedules ResetHint 2 s later.
	/// </summary>
	public void SendHintTo(Vector3 position)
	{
		if (_hintMarker)
		{
			if (!_hintMarker.gameObject.activeInHierarchy)
			{
				ResetHint();
			}
		}
		_hintMarker.FadeIn(0.3f, 1f, -1f);
		_hintMarker.transform.position = QnUtil.CalculatePositionFromTransformToRectTransform(_canvas, position, Camera.main);
		_hint.StartHintCooldown();
		Invoke("ResetHint", 2f);
	}

	IEnumerator HintFlyaway(Vector3 position)
	{
		yield return new WaitForSeconds(0.1f);
		_hintParticlesEmission.enabled = true;
		position = QnUtil.CalculatePositionFromTransformToRectTransform(_canvas, position, Camera.main);

		while(_hintParticles.transform.position.x != position.x && _hintParticles.transform.position.y != position.y)
		{
			_hintParticles.transform.position = Vector2.MoveTowards(_hintParticles.transform.position, position, 10f);
			yield return 0;
		}
		_hintParticlesPuff.transform.position = position;
		_hintParticlesPuff.Emit(50);
		yield return 0;
	}

	/// <summary>
	/// Cancels any pending timed reset first, so an early manual reset does not leave a second one
	/// queued; the particles go back to the hint button.
	/// </summary>
	public void ResetHint()
	{
		CancelInvoke("ResetHint");
		_hintParticlesEmission.enabled = false;
		if (_hint)
		{
			_hintParticles.transform.position = _hint.transform.position;
		}
		if (_hintMarker)
		{
			if (_hintMarker.gameObject.activeInHierarchy)
			{
				_hintMarker.FadeOut(0.3f, 0f, -1f, true);
			}
		}
	}

	/// <summary>
	/// Runs once a second. Example: 75 s left becomes 74 and shows "1:14". At 0 it stops and adds a
	/// point through UpdateEnergy, which starts a fresh 120 s countdown while energy is still below
	/// the cap.
	/// </summary>
	private void EnergyTimer()
	{
		_energyTimerValue--;
		int min = _energyTimerValue / 60;
		int sec = _energyTimerValue % 60;
		ClearEnergyStringBuilder();

		_energyStringBuilder.Append(min);
		_energyStringBuilder.Append(":");
		_energyStringBuilder.Append(sec.ToString("D2"));

		_time.text = _energyStringBuilder.ToString();
		// The shop's energy countdown is kept in step with the HUD label each tick.
		_shop.UpdateEnergyCountdown(_time.text);
		if (_energyTimerValue == 0)
		{
			StopEnergyTimer();
			UpdateEnergy(_energyValue + 1);
		}
	}

	private void StopEnergyTimer()
	{
		CancelInvoke("EnergyTimer");
		_energyTimerActive = false;
		_timerHolder.SetActive(false);
	}

	/// <summary>
	/// Length must be cut to 0 first, because StringBuilder throws when Capacity is set below the
	/// current Length.
	/// </summary>
	private void ClearEnergyStringBuilder()
	{
		_energyStringBuilder.Length = 0;
		_energyStringBuilder.Capacity = 0;
	}

	/// <summary>
	/// Fills the location panel, stores a new QnLocationInfo built from the target as
	/// selectedLocation for EnterLocation to read, and raises the backdrop with no click action, so
	/// backdrop clicks do nothing.
	/// </summary>
	public void ShowLocationInfo(QnLocation targetLocation)
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_in");
		_hoSearch._qnLocationInfo.SetInfo(targetLocation.actualLocationName, targetLocation.energyCost.ToString(), targetLocation.starCountValue, targetLocation.highscore, TGlobalSingleton<QnGlobals>.Instance.GetNextStarScore(targetLocation.score, targetLocation.starCountValue));
		TGlobalSingleton<QnGlobals>.Instance.selectedLocation = new QnGlobals.QnLocationInfo(targetLocation);
		_hoSearchBack._image.sprite = targetLocation.searchBack;
		_hoSearch.Animate(1, 1.0f);
		AssignBlackBackAction(null);
	}

	public void HideLocationInfo()
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_out");
		HideBlackBack();
		_hoSearch.Animate(2, 1.0f);
	}

	/// <summary>
	/// Ignored while input is disabled or no action is set; the action runs before the backdrop
	/// closes, and closing clears it.
	/// </summary>
	public void BlackBackClick()
	{
		if (!TGlobalSingleton<QnGame>.Instance.disabledInput && _blackBackAction != null)
		{
			_blackBackAction();
			HideBlackBack();
		}
	}

	/// <summary>
	/// _keepBlackBack holds the backdrop during the zoom tutorials so the usual close paths leave it in
	/// place until HideZoomScrollTutorial clears the flag.
	/// </summary>
	public void HideBlackBack()
	{
		if (_blackBackActive && !_keepBlackBack)
		{
			_blackBack.FadeOut(0.3f, 0, -1, true);
			_blackBackActive = false;
			// Clearing the action here means a later click on a reopened backdrop cannot run a
			// stale callback.
			_blackBackAction = null;
		}
	}

	/// <summary>
	/// Replaces any earlier action. Without fade the element is only activated; with fade it also
	/// fades to half opacity over 0.3 s.
	/// </summary>
	public void AssignBlackBackAction(Action a, bool fade = false)
	{
		_blackBack.Activate();
		_blackBackActive = true;
		_blackBackAction = a;
		if (fade)
		{
			_blackBack.FadeIn(0.3f, 0.5f, -1f);
		}
	}

	/// <summary>
	/// Releases the zoom tutorial's backdrop hold so HideBlackBack works, then does nothing if no
	/// location is selected; otherwise it asks for the location's scene before closing the panels.
	/// </summary>
	public void EnterLocation(bool save = true)
	{
		_keepBlackBack = false;
		if (TGlobalSingleton<QnGlobals>.Instance.selectedLocation != null)
		{
			TGlobalSingleton<QnGame>.Instance.SwitchScene(TGlobalSingleton<QnGlobals>.Instance.selectedLocation.name);

			// The panel's first child being active is used to tell that the location info panel is
			// open.
			if (_hoSearch.transform.GetChild(0).gameObject.activeInHierarchy)
			{
				HideLocationInfo();
			}
			HideBlackBack();
		}
	}

	public bool BlackBackActive()
	{
		return _blackBackActive;
	}

	/// <summary>
	/// True only if this run raised the location's star count above PreviousHoStars and the count
	/// now equals QnGame.MAX_STARS.
	/// </summary>
	public bool GainedLastStar()
	{
		return TGlobalSingleton<QnGlobals>.Instance.selectedLocation.starCount > PreviousHoStars && TGlobalSingleton<QnGlobals>.Instance.selectedLocation.starCount == QnGame.MAX_STARS;
	}

	public void ShowHoScoreInfo(Objective ob)
	{
		// The score breakdown passes _baseScore, which SetAccuracyScore captured before any bonus
		// was added.
		_hoScoreInfo._qnHoScoreInfo.SetValues(TGlobalSingleton<QnGlobals>.Instance.selectedLocation.actualName, TGlobalSingleton<QnGlobals>.Instance.selectedLocation.starCount, HoScore(), TGlobalSingleton<QnGlobals>.Instance.selectedLocation.energyCost, TGlobalSingleton<QnGlobals>.Instance.selectedLocation.highscore, TGlobalSingleton<QnGlobals>.Instance.selectedLocation.score, _baseScore, _accuracyScore, _timeScore, PreviousHoStars, ob);
		_hoScoreInfo.Animate(1, 1.0f);
	}

	public void HideHUD()
	{
		HideHOHUD();
		HideMainMenuHUD();
	}

	public void HideHoScoreInfo()
	{
		_hoScoreInfo._qnHoScoreInfo.OnHoExit();
		_hoScoreInfo.Animate(2, 1.0f);
		HideBlackBack();
	}

	/// <summary>
	/// Only checks that enough energy is there; no energy is spent here. Too little opens the
	/// out-of-energy panel.
	/// </summary>
	public void ReplayHO()
	{
		if (CheckRequiredEnergy(TGlobalSingleton<QnGlobals>.Instance.selectedLocation.energyCost))
		{
			EnterLocation(false);
			HideHoScoreInfo();
		}
		else
		{
			ShowOutOfEnergy();
		}
	}

	public bool CheckRequiredEnergy(int val)
	{
		if (val <= _energyValue)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tears down the HO UI and stops magnet and hint cooldowns, then clears selectedLocation
	/// before switching to the back portal's destination.
	/// </summary>
	public void ExitHO()
	{
		green = false;
		HidePauseMenu();
		HideHoBar();
		HideHoScoreInfo();
		
		HideTutorialBox();
		HideTutorialCircles();

		_magnet._qnFingerFollow.Deactivate(true);
		_qnMagnet.StopMagnetCooldown();
		_hint.StopHintCooldown();
		TGlobalSingleton<QnGlobals>.Instance.selectedLocation = null;
		TGlobalSingleton<QnGame>.Instance.SwitchScene(_backPortal._destination);
	}

	/// <summary>
	/// Picks a random reward type 0..3 and amount 1..5 (Random.Range excludes the int maximum),
	/// awards it at once, and shows the enum name with " +amount". The sprite is taken from
	/// QnReward._rewards at the same type index.
	/// </summary>
	public void ShowRewardWindow(Action onClose)
	{
		_rewardWindowCloseAction = onClose;
		AssignBlackBackAction(null);
		int rewardType = UnityEngine.Random.Range(0, 4);
		int val = UnityEngine.Random.Range(1, 6);
		TGlobalSingleton<QnDailyReward>.Instance.Award((QnDailyReward.RewardType)rewardType, val);

		_rewardWindowTitle._textMeshProUgui.text = System.Enum.GetName(typeof(QnDailyReward.RewardType), rewardType) + " +" + val;
		_rewardWindowRewardItem._image.sprite = TGlobalSingleton<QnReward>.Instance._rewards[rewardType];
		QnUtil.SetImageSpriteSize(ref _rewardWindowRewardItem._image, 1050);
		_rewardWindow.Animate(1, 1.0f);
	}

	/// <summary>
	/// The close callback is cleared after it runs, so it fires once per ShowRewardWindow.
	/// </summary>
	public void HideRewardWindow()
	{
		HideBlackBack();
		_rewardWindow.Animate(2, 1.0f);
		if (_rewardWindowCloseAction != null)
		{
			_rewardWindowCloseAction();
			_rewardWindowCloseAction = null;
		}
	}

	public void ExitToCaseMap()
	{
		// The chapter number is padded to two digits, so chapter 3 asks for the case map level
		// "03".
		TGlobalSingleton<QnGame>.Instance.SwitchScene(TGlobalSingleton<QnGlobals>.Instance.GetCaseMapLevel(TGlobalSingleton<QnGlobals>.Instance.CurrentChapter.ToString("D2")));
	}

	public void ResetHoScore()
	{
		_hoScore = 0;
	}

	/// <summary>
	/// Adds to the running HO score; ResetHoScore sets it back to 0.
	/// </summary>
	public void UpdateHoScore(int val)
	{
		_hoScore += val;
	}

	public int HoScore()
	{
		return _hoScore;
	}

	public void FadeToBlack(float time)
	{
		_blackFade.FadeIn(time, 1.0f, -1);
	}

	public void FadeFromBlack()
	{
		_blackFade.FadeOut(0.5f, 0f, -1, true);
	}

	/// <summary>
	/// Stops any running fade and either snaps the black overlay fully visible or hides it.
	/// </summary>
	public void StopBlackFade(bool show)
	{
		_blackFade.StopFade();
		if (show)
		{
			_blackFade.Show(1.0f);
		}
		else if (!show)
		{
			_blackFade.Hide();
		}
	}

	/// <summary>
	/// Only a folded panel opens, playing clip 3 when objectives are active and clip 1 otherwise;
	/// the backdrop click folds it again.
	/// </summary>
	public void UnfoldObjectivesInfo()
	{
		if (_objectivesInfoFolded)
		{
			TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_in");
			AssignBlackBackAction(FoldObjectivesInfo);
			if (TGlobalSingleton<QnGlobals>.Instance.GetActiveObjectiveCount() > 0)
			{
				_objectiveInfo.Animate(3, 1.0f);
			}
			else
			{
				_objectiveInfo.Animate(1, 1.0f);
			}
		}
		_objectivesInfoFolded = false;
	}

	/// <summary>
	/// Mirrors UnfoldObjectivesInfo with clip 4 or clip 2, then marks the panel folded and drops
	/// the backdrop.
	/// </summary>
	public void FoldObjectivesInfo()
	{
		if (TGlobalSingleton<QnGlobals>.Instance.GetActiveObjectiveCount() > 0)
		{
			TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_out");
			_objectiveInfo.Animate(4, 1.0f);
		}
		else
		{
			TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_out");
			_objectiveInfo.Animate(2, 1.0f);
		}
		_objectivesInfoFolded = true;
		HideBlackBack();
	}

	public void DisableObjectivesInfo()
	{
		_objectiveInfo.Hide(0.0f, true);
	}

	/// <summary>
	/// Shows the panel already folded by playing the named "a" clip variants, chosen by the same
	/// active-objective test.
	/// </summary>
	public void EnableObjectivesInfo()
	{
		_objectiveInfo.Show(1.0f);
		_objectivesInfoFolded = true;
		if (TGlobalSingleton<QnGlobals>.Instance.GetActiveObjectiveCount() > 0)
		{
			_objectiveInfo.Animate("anim_04a", 1.0f);
		}
		else
		{
			_objectiveInfo.Animate("anim_02a", 1.0f);
		}

	}

	/// <summary>
	/// Ignored while input is disabled; otherwise unfolds or folds depending on the current state.
	/// </summary>
	public void ToggleObjectivesInfo()
	{
		if (!TGlobalSingleton<QnGame>.Instance.disabledInput)
		{
			if (_objectivesInfoFolded)
			{
				AssignBlackBackAction(FoldObjectivesInfo);
				UnfoldObjectivesInfo();
			}
			else
			{
				FoldObjectivesInfo();
				HideBlackBack();
			}
		}
	}

	/// <summary>
	/// The objectives button is disabled while settings are open and enabled again by HideSettings;
	/// login button texts are refreshed before the menu shows.
	/// </summary>
	public void ShowSettings()
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_in");
		_settings.Animate(1, 1.0f);
		_objectiveInfoEvent._event.Disable();
		SetFacebookButtonText();
		SetGooglePlayButtonText();
		AssignBlackBackAction(null);
		_mainSettingsMenu.Activate();
		_languageMenu.Deactivate();
		_gpgButton.Hide(0.0f, true);
		_facebookBtn.Hide(0.0f, true);
		_facebookBtn.Hide(0.0f, true);
	}

	private void SetFacebookButtonText()
	{
		if (TGlobalSingleton<QnSocial>.Instance.IsFacebookLoggedIn())
		{
			_facebookBtnText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("logout");
		}
		else
		{
			_facebookBtnText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("login_facebook");
		}
	}

	private void SetGooglePlayButtonText()
	{
		if (TGlobalSingleton<QnSocial>.Instance.IsGooglePlayServicesLoggedIn())
		{
			_gpgButtonText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("logout");
		}
		else
		{
			_gpgButtonText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("login_gpg");
		}
	}

	/// <summary>
	/// Stops a pending connection check and saves game globals each time settings close.
	/// </summary>
	public void HideSettings()
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("sweep_out");
		if (_connectionRoutine != null)
		{
			StopCoroutine(_connectionRoutine);
		}
		_objectiveInfoEvent._event.Enable();
		_settings.Animate(2, 1.0f);
		HideBlackBack();
		TGlobalSingleton<QnGame>.Instance._saveManager.SaveGameGlobals();
	}

	public void ShowSupport()
	{
		Application.OpenURL("http://studio.example/support/");
	}

	public void ToggleMusic()
	{
		// Flips the stored setting first, then applies the matching music volume, so the volume
		// follows the new value.
		TGlobalSingleton<QnGlobals>.Instance.appSettings.musicEnabled = !TGlobalSingleton<QnGlobals>.Instance.appSettings.musicEnabled;
		if (TGlobalSingleton<QnGlobals>.Instance.appSettings.musicEnabled)
		{
			TGlobalSingleton<QnAudio>.Instance.SetMusicVolume(1f, 0f, true);
		}
		else
		{
			TGlobalSingleton<QnAudio>.Instance.SetMusicVolume(0f, 0f);
		}
	}

	public void ToggleSFX()
	{
		TGlobalSingleton<QnGlobals>.Instance.appSettings.soundEnabled = !TGlobalSingleton<QnGlobals>.Instance.appSettings.soundEnabled;
		if (TGlobalSingleton<QnGlobals>.Instance.appSettings.soundEnabled)
		{
			TGlobalSingleton<QnAudio>.Instance.SetSFXVolume(1f);
		}
		else
		{
			TGlobalSingleton<QnAudio>.Instance.SetSFXVolume(0f);
		}
	}

	public void ToggleCellularData()
	{
		TGlobalSingleton<QnGlobals>.Instance.appSettings.dataEnabled = !TGlobalSingleton<QnGlobals>.Instance.appSettings.dataEnabled;
	}


	/// <summary>
	/// When already logged in, closes settings and logs out. Otherwise it starts a connection check
	/// only if none is running, and the check's callback clears _connectionRoutine before logging
	/// in or showing the offline message.
	/// </summary>
	public void LoginFacebook()
	{
		if (TGlobalSingleton<QnSocial>.Instance.IsFacebookLoggedIn())
		{
			HideSettings();
			TGlobalSingleton<QnSocial>.Instance.Logout();
		}
		else if (_connectionRoutine == null)
		{
			_connectionRoutine =  StartCoroutine(CheckInternetConnection(delegate(bool isConnected)
				{
					_connectionRoutine = null;
					if (isConnected)
					{
						TGlobalSingleton<QnSocial>.Instance.FacebookLogin(OnFacebookLoggedIn);
					}
					else
					{
						ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"));
					}
				}));
		}
	}

	private void OnFacebookLoggedIn()
	{
		SetFacebookButtonText();
	}

	/// <summary>
	/// Any request error counts as offline: the offline dialog is shown and the callback gets
	/// false.
	/// </summary>
	private IEnumerator CheckInternetConnection(Action<bool> action){
		WWW www = new WWW("http://google.com");
		yield return www;
		if (www.error != null) 
		{
			ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"));
			action(false); 
		} 
		else 
		{
			action(true); 				
		}
	}

	public void ShowLanguageMenu()
	{
		if (_connectionRoutine != null)
		{
			StopCoroutine(_connectionRoutine);
		}
		_mainSettingsMenu.Deactivate();
		_languageMenu.Activate();
	}

	public void HideLanguageMenu()
	{
		_mainSettingsMenu.Activate();
		SetFacebookButtonText();
		SetGooglePlayButtonText();
		_languageMenu.Deactivate();
	}

	/// <summary>
	/// Applies the language, closes both menus, saves app globals and restarts from the splash
	/// scene.
	/// </summary>
	public void ChangeLanguage(string lan)
	{
		TGlobalSingleton<QnGame>.Instance.ChangeLanguage(lan);
		HideLanguageMenu();
		HideSettings();
		TGlobalSingleton<QnGame>.Instance._saveManager.SaveAppGlobals();
		TGlobalSingleton<QnGame>.Instance.SwitchScene("00_00_splash_screen");
	}

	/// <summary>
	/// The IsHoPaused guard keeps a second call from stacking the backdrop and the pause calls;
	/// HidePauseMenu resumes without such a check.
	/// </summary>
	public void ShowPauseMenu()
	{
		if (!IsHoPaused())
		{
			AssignBlackBackAction(null);
			_hoPausedMenu.Show(1f);
			PauseHo();
			_hint.PauseHintCooldown();
			_qnMagnet.PauseMagnetCooldown();
		}
	}

	public void HidePauseMenu()
	{
		HideBlackBack();
		_hoPausedMenu.Hide(0f, true);
		ResumeHo();
		_hint.ResumeHintCooldown();
		_qnMagnet.ResumeMagnetCooldown();
	}

	public void ShowScoreText(QnHoItem item, int multiplier)
	{
		// A multiplier of -1 shows the "clue found" text; any other value renders as, for example,
		// "3x" over "10,000".
		if (multiplier == -1)
		{
			_hoScoreText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("clue_found");
		}
		else
		{
			_hoScoreText._textMeshProUgui.text = String.Format("{0}x\n10,000", multiplier);
		}
		Vector3 position = QnUtil.CalculatePositionFromMouseToRectTransform(_canvas, Camera.main);
		// The popup sits 50 units right of and above the pointer position.
		position.y += 50;
		position.x += 50;
		_hoScoreText.transform.position = position;
		_hoScoreText.AnimateFx(1, 1.0f);
	}

	/// <summary>
	/// Moves the collider under this object's parent and enables it, places the magnet at its start
	/// point, starts its finger-follow and cooldown, and sets magnetActive.
	/// </summary>
	public void ActivateMagnet()
	{
		_magnetCollider.transform.SetParent(this.transform.parent.transform);
		_magnetCollider.SetColider2DState(true);
		_magnet.AnimateFx(1, 1.0f);
		_magnet.transform.position = QnUtil.CalculatePositionFromTransformToRectTransform(_canvas, _magnetStartPosition, Camera.main);
		_magnet._qnFingerFollow.restingPosition = _magnetStartPosition;
		_magnet._qnFingerFollow.Activate();
		_qnMagnet.StartMagnetCooldown();
		magnetActive = true;
	}

	/// <summary>
	/// Tears the magnet down only when active, but the ambience sound is stopped in either case.
	/// </summary>
	public void DeactivateMagnet()
	{
		if (magnetActive)
		{
			_magnetCollider.SetColider2DState(false);
			_magnet._qnFingerFollow.Deactivate(true);
			_magnet.AnimateFx(3, 1.0f);
			HideMagnetTime();
			magnetActive = false;
		}
		TGlobalSingleton<QnAudio>.Instance.StopEffect("magnet_ambience", 0.1f);
	}

	/// <summary>
	/// PauseMagnet and ResumeMagnet do nothing unless the magnet is active, so PauseHo and ResumeHo
	/// can call them at any time.
	/// </summary>
	public void PauseMagnet()
	{
		if (magnetActive)
		{
			_qnMagnet.PauseMagnetCooldown();
			_magnet._qnFingerFollow.Deactivate(false);
		}
	}

	public void ResumeMagnet()
	{
		if (magnetActive)
		{
			_qnMagnet.ResumeMagnetCooldown();
			_magnet._qnFingerFollow.Activate();
		}
	}

	public void ShowHoSearch()
	{
		AssignBlackBackAction(null);
		_hoSearch.Animate(1, 1.0f);
	}

	public void HideHoSearch()
	{
		HideBlackBack();
		_hoSearch.Animate(2, 1.0f);
	}

	/// <summary>
	/// The out-of-stuff panel uses one clip per case (6 photos, 3 stars, 4 cash, 5 energy) and clip
	/// 2 to close; input is disabled for 1 s as each one opens.
	/// </summary>
	public void ShowOutOfPhotos()
	{
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.0f);
		_outOfStuff.Animate(6, 1f);
	}

	public void HideOutOfPhotos()
	{
		_outOfStuff.Animate(2, 1f);
	}

	public void ShowOutOfStars()
	{
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.0f);
		_outOfStuff.Animate(3, 1f);
	}

	/// <summary>
	/// The first close sets instructionsShown and then shows the instructions panel, only once.
	/// </summary>
	public void HideOutOfStars()
	{
		_outOfStuff.Animate(2, 1f);
		if (!TGlobalSingleton<QnGlobals>.Instance.instructionsShown)
		{
			TGlobalSingleton<QnGlobals>.Instance.instructionsShown = true;
			ShowInstructions();
		}
	}

	public void ShowPayOrWait()
	{
		_payOrWaitInstruction.Show(1f);
	}

	public void HidePayOrWait()
	{
		_payOrWaitInstruction.Hide(0f, true);
	}

	public void ShowOutOfCash()
	{
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.0f);
		_outOfStuff.Animate(4, 1f);
	}

	public void HideOutOfCash()
	{
		_outOfStuff.Animate(2, 1f);
	}

	public void ShowOutOfEnergy()
	{
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.0f);
		_outOfStuff.Animate(5, 1f);
	}

	public void HideOutOfEnergy()
	{
		_outOfStuff.Animate(2, 1f);
	}

	/// <summary>
	/// Shows the resource icon and "-amount" in a short half-second effect.
	/// </summary>
	public void PlaySpendAnim(SpendType type, int val)
	{
		_energyAnimIcon._image.sprite = _spendTypeImages[(int)type];
		QnUtil.SetImageSpriteSize(ref _energyAnimIcon._image, 10);
		_energyAnimValue._textMeshProUgui.text = "-" +  val;
		_energyAnim.AnimateFx(1, 0.5f);
	}

	public void ShowHoMiss()
	{
		_hoMiss.transform.position = QnUtil.CalculatePositionFromMouseToRectTransform(_canvas, Camera.main);
		_hoMiss.AnimateFx(1, 1f);
	}

	public void WobbleHint()
	{
		_hint.WobbleHint();
	}

	public bool UseHint()
	{
		return true;
	}

	public bool UseMagnet()
	{
		return true;
	}

	public void UpdateMagnetTime(int val)
	{
		_magnetCountdownText.text = val.ToString();
	}

	public void ShowMagnetTime()
	{
		_magnetCountdownText.gameObject.SetActive(true);
	}

	public void HideMagnetTime()
	{
		_magnetCountdownText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Call before SetTimeScore: the base is captured before any bonus. Example: item score 5000,
	/// accuracy 1200 gives base 5000 and total 6200; a time bonus of 800 then brings it to 7000.
	/// </summary>
	public void SetAccuracyScore(int val)
	{
		_accuracyScore = val;
		_baseScore = HoScore();
		UpdateHoScore(_accuracyScore);
	}

	public void SetTimeScore(int val)
	{
		_timeScore = val;
		UpdateHoScore(_timeScore);
	}

	public void ShowSceneCompleted()
	{
		AssignBlackBackAction(null);
		_sceneCompleted.Animate(1, 1.0f);
	}

	/// <summary>
	/// For each slot, hides it if there is no active objective at that index, else finds the
	/// thumbnail and clue popup by name in data. The last matched slot's popup ends up in
	/// QnGlobals.currentObjective, and an unmatched slot gets a null sprite.
	/// </summary>
	public void UpdateObjectives(ObjectivesData data)
	{
		for (int i = 0; i < _objectives.objectives.Length; ++i)
		{
			Objective targetObjective = TGlobalSingleton<QnGlobals>.Instance.GetActiveObjective(i);
			if (targetObjective == null)
			{
				_objectives.objectives[i].Hide();
			}
			else
			{
				Sprite sprite = null;
				for (int j = 0; j < data.objectives.Count; j++)
				{
					if (targetObjective.name == data.objectives[j].name)
					{
						sprite = data.objectives[j].thumbnail;
						targetObjective.cluePopup = data.objectives[j].cluePopup;
						TGlobalSingleton<QnGlobals>.Instance.currentObjective = data.objectives[j].cluePopup;
						break;
					}
					else
					{
						continue;
					}
				}
				_objectives.objectives[i]._qnObjective.SetObjective(targetObjective, sprite);
				sprite = null;
				_objectives.objectives[i].Show();
			}
		}
		// With no active objectives left, an open panel folds itself.
		if (TGlobalSingleton<QnGlobals>.Instance.GetActiveObjectiveCount() == 0 && !_objectivesInfoFolded)
		{
			FoldObjectivesInfo();
		}
	}

	public void PlayClueAnim()
	{
		_clueHand.Animate(1, 0.7f);
	}

	public Sprite GetObjectiveIcon(QnObjective.ObjectiveIcon type)
	{
		return _objectiveIcons[(int)type];
	}

	/// <summary>
	/// Type 0 uses the hint shop item and text and type 1 the magnet ones; any other type keeps tab
	/// and item 0 and leaves the text as it was. A backdrop click closes the panel, and
	/// HideOutOfHelp resumes HO play.
	/// </summary>
	public void ShowOutOfHelp(int type)
	{
		_outOfHelpImage._image.sprite = _outOfHelpImages[type];
		QnUtil.SetImageSpriteSize(ref _outOfHelpImage._image, 10);

		int tab = 0;
		int item = 0;
		if (type == 0)
		{
			tab = _outOfHelpHintTab;
			item = _outOfHelpHintItem;
			_outOfHelpText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("out_of_hints");
		}
		else if (type == 1)
		{
			tab = _outOfHelpMagnetTab;
			item = _outOfHelpMagnetItem;
			_outOfHelpText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("out_of_magnets");
		}
		_outOfHelpShopItem._qnShopItem.SetShopItem(TGlobalSingleton<QnShop>.Instance.GetShopItem(tab, item));

		SetOutOfHelpRewardAnimation();
		AssignBlackBackAction(HideOutOfHelp);
		_outOfHelp.Animate(1, 1f);
	}

	public void HideOutOfHelp()
	{
		_outOfHelpRewardAnimation = false;
		HideBlackBack();
		_outOfHelp.Animate(2, 1f);
		ResumeHo();
	}

	public void ShowDailyReward()
	{
		_dailyReward.Animate(1, 1f);
		TGlobalSingleton<QnDailyReward>.Instance.SetPackRewards();
	}

	public void HideDailyReward()
	{
		_dailyReward.Animate(2, 1f);
		// After the daily reward closes, a pending new-chapter screen comes first, but only while
		// no daily reward is pending; otherwise an active special offer whose timer has not
		// started begins.
		if (TGlobalSingleton<QnGlobals>.Instance.ShowNewChapterScreen && !TGlobalSingleton<QnGlobals>.Instance.ShowDailyReward)
		{
			ShowNewChapterScreen();
		}
		else if (TGlobalSingleton<QnGlobals>.Instance.SpecialOfferActive && !TGlobalSingleton<QnGlobals>.Instance.SpecialOfferTimerStarted)
		{
			TGlobalSingleton<QnGlobals>.Instance.StartSpecialOffer();
		}
	}

	public void ShowSpecialOffer()
	{
		AssignBlackBackAction(null, false);
		if (_specialOffer != null)
		{
			// ShowMainMenuHUD switches the offer off, and a clip plays only on an active object.
			_specialOffer.Activate();
			_specialOffer.Animate(1, 1f);
		}
	}

		/// <summary>
		/// Drops the backdrop and plays the close clip.
		/// </summary>
		public void HideSpecialOffer()
		{
			HideBlackBack();
			_specialOffer.Animate(2, 1f);
		}

	/// <summary>
	/// Skips the HUD label when its element or text is missing, but always passes the text to the
	/// shop countdown.
	/// </summary>
	public void UpdateSpecialOfferText(string v)
	{
		if (_specialOfferCountdown != null)
		{
			if (_specialOfferCountdown._textMeshProUgui != null)
			{
				_specialOfferCountdown._textMeshProUgui.text = v;
			}
		}
		_shop.UpdateSpecialOfferCountdown(v);
	}

	public void GetSpecialOffer()
	{
		HideSpecialOffer();
		_shop.ShowShop(2);
	}

	public void GetFreeGift()
	{
		_shop.ShowShop(1);
	}

	public void ShowSpinningWheelWindow()
	{
		_spinningWheelWindow.Show(0.7f);
	}

	public void HideSpinningWheelWindow()
	{
		_spinningWheelWindow.Hide();
	}

	/// <summary>
	/// Runs any pending callback from an earlier animation first, then stores the new one for
	/// HideRewardAnimation.
	/// </summary>
	public void ShowRewardAnimation(Action onHide = null)
	{
		HideRewardAnimation();
		onRewardAnimationHide = onHide;
	}

	/// <summary>
	/// Restarts a 1 s delay on each call, so quick repeats give one register sound, 1 s after the
	/// last call.
	/// </summary>
	public void PlayCashSound()
	{
		CancelInvoke("ChaChing");
		Invoke("ChaChing", 1.0f);
	}

	private void ChaChing()
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("cash_register_buy");
	}

	public void HideRewardAnimation()
	{
		if (onRewardAnimationHide != null)
		{
			onRewardAnimationHide();
			onRewardAnimationHide = null;
		}
	}

	public void SetShopRewardAnimation()
	{
		_shopRewardAnimation = true;
	}

	public void SetDailyRewardAnimation()
	{
		_dailyRewardAnimation = true;
	}

	public void SetOutOfHelpRewardAnimation()
	{
		_outOfHelpRewardAnimation = true;
	}

	/// <summary>
	/// Moves the circles and the arrow to the point while each keeps its own z; the arrow sits 10
	/// units higher.
	/// </summary>
	public void SetTutorialCircles(Vector3 pos)
	{
		_tutorialCircles.transform.position = new Vector3(pos.x, pos.y, _tutorialCircles.transform.position.z);
		_tutorialCircles.Show();
		_tutorialArrow.transform.position = new Vector3(pos.x, pos.y + 10, _tutorialArrow.transform.position.z);
		_tutorialArrow.Show();
	}

	public void HideTutorialCircles()
	{
		_tutorialArrow.Hide(0f, true);
		_tutorialCircles.Hide(0f, true);
	}

	/// <summary>
	/// With button false the loading spinner shows instead of the button. The default caption is
	/// "Ok" and the default click closes the dialog; a custom click action must close it itself.
	/// The back element is shared with the question dialog.
	/// </summary>
	public void ShowNotifyDialog(string text, bool button = true, string buttonText = null, Action onButtonClick = null)
	{
		_notifyDialogBack.Activate();
		_notifyDialog.Show(1.0f);
		if (button)
		{
			_notifyDialogButton.Show(1.0f);
			_notifyDialogLoading.Hide(0.0f, true);
		}
		else
		{
			_notifyDialogLoading.Show(1.0f);
			_notifyDialogButton.Hide(0.0f, true);
		}
		if (buttonText == null)
		{
			_notifyDialogButtonText._textMeshProUgui.text = "Ok";
		}
		else
		{
			_notifyDialogButtonText._textMeshProUgui.text = buttonText;
		}
		if (onButtonClick == null)
		{
			_notifyDialogButton._event.PointerUpAction = HideNotifyDialog;
		}
		else
		{
			_notifyDialogButton._event.PointerUpAction = onButtonClick;
		}
		_notifyDialogText._textMeshProUgui.text = text;
	}

	public void HideNotifyDialog()
	{
		_notifyDialog.Hide(0.0f, true);
		_notifyDialogBack.Deactivate();
	}

	public void OpenFollowBgOnFacebook()
	{
		TGlobalSingleton<QnGame>.Instance.CheckInternetConnection(delegate(bool isConnected) {
			if (isConnected)
			{
				// The follow flag is set before the page opens; the shop is told about the click
				// as well.
				TGlobalSingleton<QnGlobals>.Instance.checkFacebookFollowBg = true;
				TGlobalSingleton<QnSocial>.Instance.LikePage("YOUR_FACEBOOK_PAGE_ID");
				TGlobalSingleton<QnShop>.Instance.FollowClicked();
			}
			else
			{
				ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"));
			}
		});
		
	}

	public void OpenFollowGameOnFacebook()
	{
		TGlobalSingleton<QnGame>.Instance.CheckInternetConnection(delegate(bool isConnected) {
			if (isConnected)
			{
				TGlobalSingleton<QnGlobals>.Instance.checkFacebookFollowGame = true;
				TGlobalSingleton<QnSocial>.Instance.LikePage("YOUR_FACEBOOK_PAGE_ID");
			}
			else
			{
				ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"));
			}
		});
		
	}

	public void InviteFacebookFriends()
	{
		TGlobalSingleton<QnSocial>.Instance.Invite();
	}

	/// <summary>
	/// Emits the puff only while the magnet is active.
	/// </summary>
	public void HintParticlePuff() 
	{
		if (magnetActive) _hintParticlesPuff.Emit(50);
	}

	public void SetClueImage(Sprite clue)
	{
		_hoClueWindowItem._image.sprite = clue;
		Debug.Log("SPRITE: " + _hoClueWindowItem._image.sprite);
	}

	/// <summary>
	/// Sets the clue sprite, sizes it with QnUtil.SetImageSpriteSize, sets the title and raises the
	/// backdrop with no click action.
	/// </summary>
	public void ShowHoClueWindow(Sprite cluePopup, string title)
	{
		SetClueImage(cluePopup);
		QnUtil.SetImageSpriteSize(ref _hoClueWindowItem._image, 1000);
		_hoClueWindowTitle._textMeshProUgui.text = title;
		AssignBlackBackAction(null);
		_hoClueWindow.Animate(1,2);
	}

	/// <summary>
	/// The magnet resumes at once; the scene's OnHideClueWindow message and ResumeHo are both run
	/// 0.5 s later by name.
	/// </summary>
	public void HideHoClueWindow()
	{
		ResumeMagnet();
		HideBlackBack();
		_hoClueWindow.Animate(2,2);
		Invoke("OnHideClueWindow", 0.5f);
		Invoke("ResumeHo", 0.5f);
	}

	private void OnHideClueWindow()
	{
		TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("OnHideClueWindow", SendMessageOptions.DontRequireReceiver);
	}

	public void ResumeHo()
	{
		_hoBar.ResumeCountdown();
		ResumeMagnet();
	}

	public void PauseHo()
	{
		_hoBar.PauseCountdown();
		PauseMagnet();
	}

	public bool IsHoPaused()
	{
		return _hoBar.IsHoPaused();
	}

	public void UpdateHoCollectionCountText(string text)
	{
		_hoCollectionCountText._textMeshProUgui.text = text;
	}

	/// <summary>
	/// Resets the bar and hides it, and picks tip_01 to tip_03 at random unless keepLoadingShown
	/// asks to keep the current tip.
	/// </summary>
	public void ShowLoading()
	{
		_loading.Show(1.0f);
		_loadingBar.Hide(0.0f, true);
		loadingStep = 0;
		_loadingBarFill._image.fillAmount = 0;
		if (!TGlobalSingleton<QnGlobals>.Instance.keepLoadingShown)
		{
			_loadingTips._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("tip_" + UnityEngine.Random.Range(1, 4).ToString("D2"));
		}
	}

	public void HideLoading()
	{
		_loading.Hide(0.0f, true);
	}

	public void ResetLoadingBar()
	{
		loadingStep = 0;
		_loadingBarFill._image.fillAmount = 0f;
	}

	/// <summary>
	/// val is the total number of steps. Example: val 4 gives 0.25, 0.5, 0.75 and 1 on four calls;
	/// the fill is not clamped, so extra calls go past 1.
	/// </summary>
	public void UpdateLoadingBar(float val)
	{
		loadingStep++;
		_loadingBarFill._image.fillAmount = (1f / val) * loadingStep;
	}

	public void SetCollectionText(string scene)
	{
		_hoCollectionText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText(scene + "_collection_text");
	}

	/// <summary>
	/// Cycles the play count through 1..4: a count of 4 becomes 5 and then 1.
	/// </summary>
	public void UpdateHoPlays()
	{
		TGlobalSingleton<QnGlobals>.Instance.selectedLocation.hoPlays++;
		if (TGlobalSingleton<QnGlobals>.Instance.selectedLocation.hoPlays > 4)
		{
			TGlobalSingleton<QnGlobals>.Instance.selectedLocation.hoPlays = 1;
		}
	}

	/// <summary>
	/// Disables the objectives button, and lets a backdrop click close the dialog through
	/// HideUnlockLocationDialog.
	/// </summary>
	public void ShowUnlockLocationDialog(string title, Sprite locImg)
	{
		_objectiveInfoEvent._event.Disable();
		AssignBlackBackAction(HideUnlockLocationDialog);
		_unlockLocationDialog.Animate(1, 1.0f);
		_unlockLocationDialogText._textMeshProUgui.text = title;
		_unlockLocationDialogImage._image.sprite = locImg;
	}

	public void HideUnlockLocationDialog()
	{
		_objectiveInfoEvent._event.Enable();
		HideBlackBack();
		_unlockLocationDialog.Animate(2, 1.0f);
		// FinishLocationUnlock goes out with DontRequireReceiver, so a scene script without that
		// method is fine.
		TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("FinishLocationUnlock", null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Switches scene first, then 0.5 s later hides the main menu HUD and shows the overlay.
	/// </summary>
	public void ShowToBeContinued()
	{
		TGlobalSingleton<QnGame>.Instance.SwitchScene("00_00_to be continued_screen");
		StartCoroutine(_WaitToShowToBeContinuedButtons());
	}

	public void CloseToBeContinued()
	{
		TGlobalSingleton<QnGame>.Instance.SwitchScene("00_01_main_menu");
		toBeContinuedScreen.Hide();
		HideHOHUD();
		ShowMainMenuHUD();
	}

	IEnumerator _WaitToShowToBeContinuedButtons()
	{
		yield return new WaitForSeconds(0.5f);
		HideMainMenuHUD();
		toBeContinuedScreen.Show();
	}

	public void ShowNewChapterScreen()
	{
		// When the next chapter would be 8, 15 or 21, the to-be-continued screen shows instead of
		// the new chapter screen.
		if (TGlobalSingleton<QnGlobals>.Instance.CurrentChapter + 1 == 8 || TGlobalSingleton<QnGlobals>.Instance.CurrentChapter + 1 == 15 || TGlobalSingleton<QnGlobals>.Instance.CurrentChapter + 1 == 21)
		{
			ShowToBeContinued();
		}
		else
		{
			// An open objectives panel already holds the backdrop with its fold action, so a new
			// backdrop is raised only when the panel is folded; HideNewChapterScreen follows the
			// same rule.
			if (_objectivesInfoFolded)
			{
				AssignBlackBackAction(null);
			}
			_newChapterScreen.Animate(1, 1.0f);
			_newChapterThumbnail._image.sprite = Resources.Load<Sprite>("_chapter_thumbnails/ch" + TGlobalSingleton<QnGlobals>.Instance.LastChapter);
			_newChapterText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter") + ": " + TGlobalSingleton<QnGlobals>.Instance.LastChapter;
			_newChapterTitleText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter_" + TGlobalSingleton<QnGlobals>.Instance.LastChapter.ToString("D2"));
			// The clip is started a frame-sized 0.01 s later through NewChapterAnim rather than in
			// the same call.
			StartCoroutine(NewChapterAnim(3));
		}
	}

	private IEnumerator NewChapterAnim(int animIndex)
	{
		yield return new WaitForSeconds(0.01f);
		_newChapterScreenAnim.Animate(animIndex, 1f);
	}

	public void HideNewChapterScreen()
	{
		if (_objectivesInfoFolded)
		{
			HideBlackBack();
		}
		_newChapterScreen.Animate(2, 1.0f);
	}

	/// <summary>
	/// At zero seconds left it shows the unlocked state and stops the counter. Otherwise 604800 and
	/// 86400 are seconds per week and per day: whole weeks and then days are removed, and the rest
	/// is shown as a time string along with the price.
	/// </summary>
	public void UpdateNewChapterTimer()
	{
		int timeLeftPlay = TGlobalSingleton<QnGlobals>.Instance.NewChapterActualTime;
		if (timeLeftPlay == 0)
		{
			_newChapterUnlocked.Show(1f);
			TGlobalSingleton<QnGlobals>.Instance.StopNewChapterCounter();
			_newChapterText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter") + ": " + TGlobalSingleton<QnGlobals>.Instance.LastChapter;
			_newChapterTitleText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter_" + TGlobalSingleton<QnGlobals>.Instance.LastChapter.ToString("D2"));
			_newChapterScreenAnim.Animate(1, 1.0f);
			_newChapterFbShare.GroupFadeOut(0.3f, 0f);
		}
		else
		{
			int weeks = QnUtil.SecondsToWeeks(timeLeftPlay);
			_newChapterWeeks._textMeshProUgui.text = weeks.ToString();
			timeLeftPlay = timeLeftPlay - (weeks * 604800);
			int days = QnUtil.SecondsToDays(timeLeftPlay);
			_newChapterDays._textMeshProUgui.text = days.ToString();
			timeLeftPlay = timeLeftPlay - (days * 86400);

			_newChapterTime._textMeshProUgui.text = QnUtil.SecondsToTimeString(timeLeftPlay);
			_newChapterPrice._textMeshProUgui.text = TGlobalSingleton<QnGlobals>.Instance.NewChapterActualPrice.ToString();
		}
	}

	public void GoToLastChapter()
	{
		HideNewChapterScreen();
		GoToChapter(TGlobalSingleton<QnGlobals>.Instance.LastChapter);
	}

	public void GoToLastChapterFromNewChapterScreen()
	{
		TGlobalSingleton<QnAudio>.Instance.PlayEffect("click_play");
		HideNewChapterScreen();
		GoToChapter(TGlobalSingleton<QnGlobals>.Instance.LastChapter);
	}

	public void GoToChapter(int index)
	{
		TGlobalSingleton<QnGlobals>.Instance.ShowNewChapterScreen = false;
		TGlobalSingleton<QnGlobals>.Instance.CurrentChapter = index;
		TGlobalSingleton<QnGame>.Instance.SwitchScene(TGlobalSingleton<QnGlobals>.Instance.GetCaseMapLevel(index.ToString("D2")));
	}

	/// <summary>
	/// Asks for confirmation first; the yes action closes the dialog, then on paying the price it
	/// stops the counter and plays the unlocked clip, or opens the out-of-cash panel.
	/// </summary>
	public void PayForNewChapter()
	{
		// The inline sprite tag is rendered by TextMeshPro from the text's sprite asset.
		AssignQuestionDialogAction("ARE YOU SURE\nYOU WANT TO SPEND " + TGlobalSingleton<QnGlobals>.Instance.NewChapterActualPrice + " <sprite index=\"0\">?", delegate
			{
				HideQuestionDialog();
				if (SpendCoins(TGlobalSingleton<QnGlobals>.Instance.NewChapterActualPrice))
				{
					TGlobalSingleton<QnGlobals>.Instance.StopNewChapterCounter();
					_newChapterText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter") + ": " + TGlobalSingleton<QnGlobals>.Instance.LastChapter;
					_newChapterTitleText._textMeshProUgui.text = TGlobalSingleton<QnGame>.Instance.GetLocalText("chapter_" + TGlobalSingleton<QnGlobals>.Instance.LastChapter.ToString("D2"));
					_newChapterScreenAnim.Animate(1, 1.0f);
					_newChapterFbShare.GroupFadeOut(0.3f, 0f);
				}
				else
				{
					ShowOutOfCash();
				}
			});
	}

	public void TransitionToShop()
	{
		HideOutOfEnergy();
		TGlobalSingleton<QnShop>.Instance.ShowShop(1);
	}

	/// <summary>
	/// With no "no" action the button just closes the dialog; the "yes" action is responsible for
	/// closing it.
	/// </summary>
	public void AssignQuestionDialogAction(string text, Action yes, Action no = null)
	{
		ShowQuestionDialog();
		if (no == null)
		{
			_questionDialogNo._event.PointerUpAction = HideQuestionDialog;
		}
		else
		{
			_questionDialogNo._event.PointerUpAction = no;
		}
		_questionDialogYes._event.PointerUpAction = yes;
		_questionDialogText._textMeshProUgui.text = text;
	}

	private void ShowQuestionDialog()
	{
		_questionDialog.Show(1.0f);
		_notifyDialogBack.Activate();
	}

	/// <summary>
	/// Both button actions are cleared when the dialog closes, so a stale one cannot run later.
	/// </summary>
	public void HideQuestionDialog()
	{
		_questionDialogYes._event.PointerUpAction = null;
		_questionDialogNo._event.PointerUpAction = null;
		_questionDialog.Hide(0.0f, true);
		_notifyDialogBack.Deactivate();
	}

	public void RateApp()
	{
		TGlobalSingleton<QnGame>.Instance.CheckInternetConnection(delegate(bool isConnected) {
			if (isConnected)
			{
				TGlobalSingleton<QnGlobals>.Instance.checkRate = true;
				// Sets checkRate and opens the store page for this app's own identifier through
				// the market scheme.
				Application.OpenURL("market://details?id=" + Application.identifier);
			}
			else
			{
				ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("check_internet"));
			}
		});
		
	}

	public void ShowAchievements()
	{
		ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("achievements_not_supported"));
	}

	public void ShowGPGAchievements()
	{
	}

	private void GpgCallback(bool ok, string error)
	{
		print ("GPG CALL BACK");
		if (ok)
		{
			TGlobalSingleton<QnGlobals>.Instance.ReportUnlockedAchievements();
			SetGooglePlayButtonText();
			ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("success"));
		}
		else
		{
			print (error);
			ShowNotifyDialog(TGlobalSingleton<QnGame>.Instance.GetLocalText("gpg_auth_cancel"));
		}
	}

	public void GPGButton()
	{
	}

	public void ShowInstructions()
	{
		_instructions.Animate(1, 1.0f);
	}

	public void HideInstructions()
	{
		_instructions.Animate(2, 1.0f);
	}

	/// <summary>
	/// Activates the bar if needed; while a message is showing, new text is dropped. Each message
	/// hides after 1.5 s and the bar is deactivated 1 s after that.
	/// </summary>
	public void BlackNotification_Show(string text)
	{
		if (!_blackNotificationBar.isActiveAndEnabled)
		{
			_blackNotificationBar.Activate();
		}
		if (showingBlackNotification)
		{
			return;
		}
		showingBlackNotification = true;
		_blackNotificationBar.Animate(1, 1.0f);
		_blackNotificationText.text = text;
		StartCoroutine(_WaitToCloseBlackNotification());
	}

	IEnumerator _WaitToCloseBlackNotification()
	{
		yield return new WaitForSeconds(1.5f);
		BlackNotification_Hide();
		yield return new WaitForSeconds(1f);
		_blackNotificationBar.Deactivate();
	}

	public void BlackNotification_Hide()
	{
		_blackNotificationBar.Animate(2, 1.0f);
		showingBlackNotification = false;
	}

	/// <summary>
	/// Sets _keepBlackBack so the backdrop stays through the zoom-in, zoom-out and scroll steps until
	/// HideZoomScrollTutorial releases it.
	/// </summary>
	public void ShowZoomInTutorial()
	{
		_keepBlackBack = true;
		if (Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			_hoZoomInTut.Show(1.0f);
		}
		else if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WindowsEditor)
		{
			_hoZoomInTutMouse.Show(1.0f);
		}
		// The mouse version is shown on every platform, in addition to the touch version on
		// WSAPlayerARM.
		_hoZoomInTutMouse.Show(1.0f);
		// HO play stays paused through the zoom steps until HideZoomOutTutorial resumes it.
		PauseHo();
		TGlobalSingleton<QnGlobals>.Instance.tutorialEvent = "zoom_in";
	}

	public void HideZoomInTutorial()
	{
		_hoZoomInTut.Hide(0.0f, true);
		_hoZoomInTutMouse.Hide(0.0f, true);
	}

	public void ShowZoomOutTutorial()
	{
		if (Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			_hoZoomOutTut.Show(1.0f);
		}
		else if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WindowsEditor)
		{
			_hoZoomOutTutMouse.Show(1.0f);
		}
		_hoZoomOutTutMouse.Show(1.0f);
		TGlobalSingleton<QnGlobals>.Instance.tutorialEvent = "zoom_out";
	}

	public void HideZoomOutTutorial()
	{
		_hoZoomOutTut.Hide(0.0f, true);
		_hoZoomOutTutMouse.Hide(0.0f, true);
		ResumeHo();
		// ContinueHintTutorial goes out with the default option, so the current scene script is
		// expected to handle it.
		TGlobalSingleton<QnGame>.Instance.CurrentSceneScript.SendMessage("ContinueHintTutorial");
	}

	public void ShowZoomScrollTutorial()
	{
		if (Application.platform == RuntimePlatform.WSAPlayerARM)
		{
			_hoZoomScroll.Show(1.0f);
		}
		else if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WindowsEditor)
		{
			_hoZoomMoveMouse.Show(1.0f);
		}
		_hoZoomMoveMouse.Show(1.0f);
	}

	public void HideZoomScrollTutorial()
	{
		_keepBlackBack = false;
		_hoZoomScroll.Hide(0.0f, true);
		_hoZoomMoveMouse.Hide(0.0f, true);
	}

	/// <summary>
	/// Places the box at the hint placeholder and plays clip 1; the magnet tutorial uses its
	/// placeholder and clip 2.
	/// </summary>
	public void ShowHintTutorial()
	{
		ShowTutorialBox(TGlobalSingleton<QnGame>.Instance.GetLocalText("hint_tutorial"));
		_tutorialBox.transform.position = _tutorialHintPh.transform.position;
		_tutorialBox.AnimateFx(1, 1.0f);
	}

	public void ShowMagnetTutorial()
	{
		ShowTutorialBox(TGlobalSingleton<QnGame>.Instance.GetLocalText("magnet_tutorial"));
		_tutorialBox.transform.position = _tutorialMagnetPh.transform.position;
		_tutorialBox.AnimateFx(2, 1.0f);
	}

	/// <summary>
	/// Starts the two-step click-through that ends in the magnet tutorial.
	/// </summary>
	public void ShowMissclickTutorial()
	{
		ShowTutorialBoxLarge(TGlobalSingleton<QnGame>.Instance.GetLocalText("missclick_tutorial"));
		_tutorialBoxLarge.transform.position = _tutorialMissclickPh.transform.position;
		StartCoroutine(_WaitForNextTutorial());
	}

	public void ShowItemCollectionSpeedTutorial()
	{
		ShowTutorialBoxLarge(TGlobalSingleton<QnGame>.Instance.GetLocalText("itemspeed_tutorial"));
		_tutorialBoxLarge.transform.position = _tutorialItemsFastCollectingPh.transform.position;
	}

	/// <summary>
	/// Pauses HO, waits 1 s, then polls each frame for a left click before each step; after the
	/// second click it asks the scene code for the magnet tutorial and resumes HO.
	/// </summary>
	IEnumerator _WaitForNextTutorial()
	{
		PauseHo();
		yield return new WaitForSeconds(1f);
		while (!Input.GetMouseButtonDown(0)) yield return new WaitForSeconds(0);
		HideTutorialBoxLarge();
		ShowItemCollectionSpeedTutorial();
		yield return new WaitForSeconds(1f);
		while (!Input.GetMouseButtonDown(0)) yield return new WaitForSeconds(0);
		HideTutorialBoxLarge();
		TSceneCode.Instance.ShowMagnetTutorial();
		ResumeHo();
	}

	public void ShowTutorialBox(string text)
	{
		_tutorialBox.Show();
		_tutorialBoxText._textMeshProUgui.text = text;
	}

	public void ShowTutorialBoxLarge(string text)
	{
		_tutorialBoxLarge.Show();
		_tutorialBoxLargeText._textMeshProUgui.text = text;
	}

	public void HideTutorialBox()
	{
		_tutorialBox.Hide(0f, true);
	}

	public void HideTutorialBoxLarge()
	{
		_tutorialBoxLarge.Hide(0f, true);
	}

	/// <summary>
	/// Raises a fading backdrop whose click closes the tutorial, and pauses HO until it closes.
	/// </summary>
	public void ShowMoveMagnetTutorial()
	{
		AssignBlackBackAction(HideMoveMagnetTutorial, true);
		_hoMagnetTutorial.Show(1f);
		PauseHo();
	}

	public void HideMoveMagnetTutorial()
	{
		HideBlackBack();
		_hoMagnetTutorial.Hide();
		ResumeHo();
	}

	public void ToggleCheats()
	{
		TSingleton<QnCheats>.Instance.ToggleVisible();
	}

	public void HideCheats()
	{
		TSingleton<QnCheats>.Instance.Hide();
	}

	public void UpdateCheatGameplay(QnGameplay gp)
	{
		TSingleton<QnCheats>.Instance.UpdateCheatGameplay(gp);
	}

	/// <summary>
	/// When sharing completes, OnSharedChapter awards 30 energy.
	/// </summary>
	public void ShareChapter()
	{
		TGlobalSingleton<QnSocial>.Instance.Share(new Uri("http://studio.example/games/hidden-investigation-who-did-it/"), TGlobalSingleton<QnGame>.Instance.GetLocalText("share_title"), TGlobalSingleton<QnGame>.Instance.GetLocalText("share_desc"), null, OnSharedChapter);
	}

	/// <summary>
	/// Grants and displays 30 energy, marks the chapter as shared, and hides the share button so it
	/// is not offered again on this screen.
	/// </summary>
	public void OnSharedChapter()
	{
		TGlobalSingleton<QnDailyReward>.Instance.Award(QnDailyReward.RewardType.ENERGY, 30);
		TGlobalSingleton<QnReward>.Instance.SetRewardItem(QnDailyReward.RewardType.ENERGY, 30);
		ShowRewardAnimation();
		TGlobalSingleton<QnGlobals>.Instance.sharedChapterFb = true;
		_newChapterFbShare.Hide(0f, true);
	}

	public void ShowAreYouSureDialog()
	{
		_exitDialogShown = true;
		_areYouSureDialog.Activate();
	}

	public void HideAreYouSureDialog()
	{
		_exitDialogShown = false;
		_areYouSureDialog.Deactivate();
	}

	/// <summary>
	/// Quitting is the only action here; ExitGameDialog_No just closes the dialog.
	/// </summary>
	public void ExitGameDialog_Yes()
	{
		Application.Quit();
	}

	public void ExitGameDialog_No()
	{
		HideAreYouSureDialog();
	}

	public void ShowScrambleTutorial()
	{
		AssignBlackBackAction(HideScrambleTutorial, true);
		_scrambleTutorial.FadeIn(0.3f, 1f, -1f);
	}

	/// <summary>
	/// Records that the scrambled-list tutorial was shown before closing it.
	/// </summary>
	public void HideScrambleTutorial()
	{
		TGlobalSingleton<QnGlobals>.Instance.scrambleTutorialShown = true;
		HideBlackBack();
		_scrambleTutorial.FadeOut(0.3f, 0f, -1f, true);
	}

	/// <summary>
	/// Flies a star to the objective's star, or to center when objective is null. The star is reset
	/// hidden, at local (0, 0.5, 0) and scale 1, and input is disabled for 1 s during the flight.
	/// </summary>
	public void SpendStar(QnObjective objective)
	{
		Vector3 target = center.transform.position;
		if (objective != null)
		{
			target = objective.star.transform.position;
		}
		_starSpendHolder.Show();
		_starSpendStar.Hide(0f,false);
		_starSpendStar.transform.localPosition = new Vector3(0.0f, 0.5f, 0f);
		_starSpendStar.transform.localScale = Vector3.one;
		TGlobalSingleton<QnGame>.Instance.DisableInputFor(1.0f);
		StartCoroutine(SpendStarRoutine(target));
	}

	/// <summary>
	/// Timeline: fade in over 0.05 s and grow to 1.25 over 0.1 s; after 0.2 s move for 0.6 s to a
	/// point 2 units below the target; then shrink to 0.6 and fade out over 0.2 s, about 1 s in
	/// all, the value SpendStars returns.
	/// </summary>
	IEnumerator SpendStarRoutine(Vector3 position)
	{
		position.y -= 2.0f;
		_starSpendStar.FadeIn(0.05f, 1.0f, -1f);
		_starSpendStar.AnimateScale(0.1f, 1.25f, true, null);

		yield return new WaitForSeconds(0.2f);
		_starSpendStar.AnimateMove(0.6f, position, true);

		yield return new WaitForSeconds(0.6f);
		_starSpendStar.AnimateScale(0.1f, 0.6f, false, null);
		_starSpendStar.FadeOut(0.2f, 0f, -1f, true);

		yield return null;
	}

	/// <summary>
	/// Waits 1.5 s, longer than the star flight, before the reward animation starts.
	/// </summary>
	public void ShowRewardAnimationAfterSpentStar()
	{
		StartCoroutine(WaitForAndCall(1.5f, delegate { ShowRewardAnimation(); }));
	}

	IEnumerator WaitForAndCall(float time, Action callback)
	{
		yield return new WaitForSeconds(time);
		callback();
	}

	/// <summary>
	/// Hides the HUD, stops the music, disables input, picks the clip from the cutscene name, and
	/// routes audio track 0 to QnAudio.VideoSource before preparing and playing.
	/// </summary>
	public void PlayVideo(string cutscene)
	{
		HideHUD();
		TGlobalSingleton<QnAudio>.Instance.StopMusic(0.5f);

		_video.Show(1.0f);
		TGlobalSingleton<QnGame>.Instance.disabledInput = true;
		_videoPlayer.targetCamera = Camera.main;
		int number = ReturnClipNum(cutscene);
		_videoPlayer.clip = _videoClips[number];
		_videoPlayer.controlledAudioTrackCount = 1;
		_videoPlayer.SetTargetAudioSource(0, TGlobalSingleton<QnAudio>.Instance.VideoSource);
		_videoPlayer.EnableAudioTrack(0, true);
		_videoPlayer.Prepare();
		_videoPlayer.Play();
	}

	/// <summary>
	/// Drops the first two and the last four characters and parses the rest as a one-based number.
	/// Example: "cs03.mp4" becomes "03", then 3, then index 2. A non-numeric middle throws
	/// FormatException.
	/// </summary>
	private int ReturnClipNum(string clipName)
	{
		string clipNumber = clipName.Substring(2);
		clipNumber = clipNumber.Remove(clipNumber.Length - 4);
		int val = int.Parse(clipNumber);
		return val - 1;
	}

	/// <summary>
	/// Opens the exit dialog only when it is not already shown.
	/// </summary>
	public void ExitGame()
	{
		if (!_exitDialogShown)
		{
			ShowAreYouSureDialog();
		}
	}

	/// <summary>
	/// Clears the silhouette sprites and the objective image references held by the HUD.
	/// </summary>
	public void ClearReferences()
	{
		for (int i = 0; i < _hoSilItems.Length; i++)
		{
			_hoSilItems[i]._image.sprite = null;
		}
		for (int i = 0; i < _objectives.objectives.Length; i++)
		{
			_objectives.objectives[i]._image = null;
		}
	}

	/// <summary>
	/// Closes the exit dialog on every scene load; the exit button is active only in
	/// "00_01_main_menu".
	/// </summary>
	public void SceneWasLoaded(Scene s, LoadSceneMode mode)
	{
		HideAreYouSureDialog();
		if (s.name != "00_01_main_menu")
		{
			_exitButton.Deactivate();
		}
		else
		{
			_exitButton.Activate();
		}
	}
}
