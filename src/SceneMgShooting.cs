/*
 * Runs a two-stage shooting minigame whose opponent variant is chosen by mg_type. OnOpen reads the
 * variant from the pending action and starts SetupGame, which loads the matching asset bundle,
 * instantiates its prefab and keeps the QnMgShootingType that holds the per-variant animation
 * targets. Play alternates between a circle phase, where a round needs two correct clicks while
 * the aim is inside the circle, and a bar phase, where one click inside the bar ends it; the order
 * is circle, bar, circle, then finish. OnUpdate turns each click into a hit or miss for the
 * current Phase, and each stage hands over to the next through Invoke delays that also block
 * input. A tutorial flag pauses clicks, and the tutPh1, tutPh2 and shownBarTut flags make
 * OnTutorialHolderPointerUp start the first circle phase, and the bar phase after the bar
 * tutorial, at most once each.
 */
using UnityEngine;
using System.Collections;

public class SceneMgShooting : TSceneCode 
{

	/// <summary>
	/// Selects the opponent variant. Every switch below compares it case-sensitively, so a value
	/// with no case plays no variant animation there. OnOpen overwrites it from the pending
	/// action's first parameter; otherwise this serialized value stays.
	/// </summary>
	public string mg_type = "MIKE";

	/// <summary>
	/// Component on the instantiated bundle prefab holding the variant's animation targets; null
	/// until SetupGame has loaded the bundle.
	/// </summary>
	private QnMgShootingType _currentType;

	[Header("SceneMgShooting Properties")]
	public QnElement circle;
	/// <summary>
	/// Gives the position a hit marker jumps to on a correct click.
	/// </summary>
	public QnElement circle_point;

	public QnElement bar;

	public QnElement red;

	public QnElement bullet_shell;

	public QnElement camera_a;

	/// <summary>
	/// Hit markers for the current round. OnCircleHit indexes them by _circleSessionHits (0 or 1),
	/// so at least two are needed; between rounds they are parked at (4, -8, 30).
	/// </summary>
	public QnElement[] circle_points;

	/// <summary>
	/// Only the entry whose index equals the variant's cover value stays visible; SetupGame hides
	/// the rest.
	/// </summary>
	public QnElement[] covers;
	
	/// <summary>
	/// FX indices drawn at random for circle rounds after the first; the first round uses fixed FX
	/// 1 and then FX 2.
	/// </summary>
	public int[] circleAnimNumbers = new int[] {
		6, 7, 8, 9, 10, 11
	};

	/// <summary>
	/// The first circle round is placed at the right position, every later one at the left.
	/// </summary>
	public GameObject circle_right_pos;
	public GameObject circle_left_pos;

	/// <summary>
	/// Set and cleared by the public aim callbacks; OnUpdate reads it only when a click lands in
	/// the circle phase.
	/// </summary>
	private bool _aimInCircle;

	private bool _aimInBar;
	private int _barHits;

	/// <summary>
	/// Completed circle rounds, 0 to 2; reaching 2 ends the game, and OnUpdate stops taking clicks.
	/// </summary>
	private int _circleHits;
	/// <summary>
	/// Correct clicks within the current round; the second one completes the round and resets it to
	/// 0, as does a miss through RestartCircleCycle.
	/// </summary>
	private int _circleSessionHits;

	/// <summary>
	/// While true, OnUpdate ignores clicks. It is set while a tutorial or help panel is up and
	/// cleared when the tutorial holder is released.
	/// </summary>
	private bool _tutorial;

	/// <summary>
	/// NONE is used between stages, so clicks during transition animations count as neither hit nor
	/// miss.
	/// </summary>
	enum Phase
	{
		CIRCLE,
		BAR,
		NONE
	};

	private Phase _currentPhase;

	/// <summary>
	/// tutPh1 marks that the first circle phase was started from the tutorial handler, tutPh2 that
	/// the bar phase was; together with shownBarTut they keep each start to one run.
	/// </summary>
	private bool tutPh1;
	private bool tutPh2;

	private bool shownBarTut;

	/// <summary>
	/// Chooses how play begins for each variant, then loads the variant's bundle and prefab. MIKE
	/// waits with the circle hidden until the tutorial is dismissed. Other variants start the first
	/// circle phase immediately, before the bundle finishes loading.
	/// </summary>
	private IEnumerator SetupGame()
	{
		_tutorial = false;

		if(mg_type == "MIKE")
		{
			circle.Hide(0f, true);

			_tutorial = true;
		}
		else if(mg_type == "SAMANTHA")
		{
			// Starts the first circle phase and sets tutPh1. The next line hides the circle again,
			// so it reappears only when SamanthaKill's StartCircle fades it back in.
			OnTutorialHolderPointerUp();
			
			circle.Hide(0f, true);
			// SamanthaKill uses _currentType, which is set only after the bundle arrives; if
			// loading takes longer than 1 second, it waits for it.
			Invoke("SamanthaKill", 1f);
		}
		else
		{
			OnTutorialHolderPointerUp();
		}

		// Yields until GetAssetBundle finishes. The bundle name uses the lower-cased variant, e.g.
		// MIKE gives mg_shooting_mike, but the prefab loaded below uses mg_type unchanged.
		yield return StartCoroutine(QnGame.Instance.assetBundleManager.GetAssetBundle(
			"mg_shooting_" + mg_type.ToLower(),
			delegate(AssetBundle bundle)
			{
				typeBundle = bundle;
			},
			3
		));

		// If the bundle callback never ran, typeBundle is still null and this line throws.
		GameObject mgInstance = Instantiate (typeBundle.LoadAsset<GameObject>(mg_type), Element("00_00_mg_shooting").transform);

		// Every variant handler below dereferences this component.
		_currentType = mgInstance.GetComponent<QnMgShootingType>();

		if(mg_type == "MIKE")
		{
			// MIKE's background is detached to the scene root, so it is no longer parented under
			// the minigame element; SetParent without a second argument keeps its world position.
			_currentType.background.transform.SetParent(null);
		}

		// Extra per-variant elements fade in over one second.
		for(int i = 0; i < _currentType.additional.Length; i++)
		{
			_currentType.additional[i].Show(1f);
		}

		for(int i = 0; i < covers.Length; i++)
		{
			if(i != _currentType.cover)
			{
				covers[i].Hide(0f, true);
			}
		}

		// The screen fades in and the loading indicator is hidden only once the prefab is in
		// place.
		hud.FadeFromBlack();
		hud.HideLoading();
	}

	/// <summary>
	/// Kept so OnDestroy can unload it.
	/// </summary>
	private AssetBundle typeBundle;

	/// <summary>
	/// Scene entry: prepares music and HUD, hides the bar, picks the variant, then starts SetupGame
	/// without waiting for it.
	/// </summary>
	protected override void OnOpen ()
	{
		QnGlobals.Instance.keepLoadingShown = true;

		audioSystem.ChangeMusic("mg_gun_game");

		hud.HideHUD();

		bar.Hide(0f, true);
		
		// With no pending action, or one without parameters, the error is logged and mg_type keeps
		// its serialized value.
		if(QnGlobals.Instance.pendingAction != null &&
			QnGlobals.Instance.pendingAction.parameters.Count > 0)
		{
			mg_type = QnGlobals.Instance.pendingAction.parameters[0];
		}
		else
		{
			Debug.LogError(_activeSceneName + " is missing required MG parameter! MG will revert to default settings.");
		}
		
		StartCoroutine(SetupGame());
	}

	/// <summary>
	/// SAMANTHA only: polls every 0.1 s until SetupGame has set _currentType, plays the kill
	/// animation, and one second later starts the circle phase, which fades the circle in.
	/// </summary>
	void SamanthaKill()
	{
		if(_currentType == null)
		{
			Invoke("SamanthaKill", 0.1f);
			return;
		}
		_currentType.onCircleHit01.Animate("anim_samantha_killed", 1f);
		Invoke("StartCircle", 1f);
	}

	/// <summary>
	/// Parameterless wrapper so Invoke can start the circle phase by name.
	/// </summary>
	void StartCircle()
	{
		StartCirclePhase(1);
	}

	private QnElement _clickedElement;
	private bool gameClick;

	/// <summary>
	/// Handles clicks only while input is enabled, fewer than two rounds are done, no tutorial is
	/// up and the question dialog is hidden. Help and skip buttons found by the raycast consume the
	/// click; any other click is judged against the current Phase.
	/// </summary>
	protected override void OnUpdate () 
	{
		if(!game.disabledInput && _circleHits < 2 && !_tutorial && !hud._questionDialog.IsVisible() && Input.GetMouseButtonDown (0))
		{
			gameClick = true;

			_clickedElement = QnUtil.GraphicRaycast();

			if(_clickedElement != null)
			{
				if(_clickedElement.name == "help_button")
				{
					gameClick = false;
					OnHelpButtonPointerUp();
				}

				if(_clickedElement.name == "skip_button")
				{
					gameClick = false;
					OnSkipButtonPointerUp();
				}
			}

			if(gameClick)
			{
				// The two phase checks are not exclusive, but a circle hit sets the phase to NONE
				// and a circle miss keeps CIRCLE, so one click is never judged as both.
				if(_currentPhase == Phase.CIRCLE)
				{
					if(_aimInCircle)
					{
						OnCircleHit ();
					}
					else
					{
						OnCircleMiss ();
					}
				}

				// A bar miss leaves the phase at BAR, so the player can keep clicking until a hit.
				if(_currentPhase == Phase.BAR)
				{
					if(_aimInBar)
					{
						OnBarHit ();
					}
					else
					{
						OnBarMiss ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Invoke target for the second click of a circle round.
	/// </summary>
	void StartSecondCirclePhase()
	{
		StartCirclePhase(2);
	}

	/// <summary>
	/// Sets up a circle round or its second click. Placement depends on _circleHits, and markers
	/// are reset only at the start of a round (_circleSessionHits 0). For example, with _circleHits
	/// 0 the circle sits right and plays FX 1, then FX 2 for the second click; in the final round
	/// it sits left and each click draws a random FX from circleAnimNumbers.
	/// </summary>
	void StartCirclePhase(int anim)
	{
		if(_circleHits == 0)
		{
			circle.transform.position = circle_right_pos.transform.position;
		}
		else
		{
			circle.transform.position = circle_left_pos.transform.position;
		}
		
		if(_circleSessionHits == 0)
		{
			for(int i = 0; i < circle_points.Length; i++)
			{
				circle_points[i].transform.position = new Vector3(4, -8, 30);
				circle_points[i].FadeIn(0.3f, 1f, -1f);
			}
		}

		circle.FadeIn(0.3f, 1f, -1f);
		
		if(_circleHits == 0)
		{
			if(_circleSessionHits == 0)
			{
				circle.AnimateFx(1, 1f);
			}
			else
			{
				circle.AnimateFx(2, 1f);
			}
		}
		else
		{
			if(_circleSessionHits == 0)
			{
				circle.AnimateFx(circleAnimNumbers[Random.Range(0, circleAnimNumbers.Length)], 1f);
			}
			else
			{
				circle.AnimateFx(circleAnimNumbers[Random.Range(0, circleAnimNumbers.Length)], 1f);
			}
		}

		_currentPhase = Phase.CIRCLE;
	}

	/// <summary>
	/// Enters the bar phase. For MIKE the blackness element fades in and _tutorial is set, but when
	/// this is called from OnTutorialHolderPointerUp, that handler clears _tutorial right after it
	/// returns.
	/// </summary>
	void StartBarPhase()
	{
		_currentPhase = Phase.BAR;

		bar.Show(1f);

		switch(mg_type)
		{
		case "MIKE":
			Element("blackness").GroupFadeIn(0.3f, 1f, -1f);
			_tutorial = true;
			break;
		}
	}

	/// <summary>
	/// Records a correct click. The first click of a round marks a hit point and schedules the
	/// second click one second later with input blocked. The second completes the round:
	/// _circleHits goes up, the variant's first- or second-round hit animation plays, and
	/// OnCircleHitAnimEnd follows 1.25 s later.
	/// </summary>
	void OnCircleHit()
	{
		audioSystem.PlayEffect("mg_correct_click");

		// The index is the count before incrementing, so the first click uses marker 0 and the
		// second marker 1.
		circle_points[_circleSessionHits].transform.position = circle_point.transform.position;

		_circleSessionHits++;

		if(_circleSessionHits < 2)
		{
			game.DisableInputFor(1f);

			circle.Animate("anim_05_after_correct", 1f);
			Invoke("StartSecondCirclePhase", 1f);
			_currentPhase = Phase.NONE;
		}
		else
		{
			_circleSessionHits = 0;

			_circleHits++;

			// Cleared so the next round starts as not aimed until the enter callback fires again.
			_aimInCircle = false;

			circle.Animate(3, 1f);
			_currentPhase = Phase.NONE;

			audioSystem.PlayEffect("pistol_shot");

			// SAMANTHA here, and TWIN_MYSTERIO in the second round, drive both hit elements; the
			// other variants drive one.
			if(_circleHits == 1)
			{
				switch(mg_type)
				{
				case "MIKE":
					_currentType.onCircleHit01.Animate("anim_hit_mike_01", 1f);
					break;

				case "JOURNALIST":
					_currentType.onCircleHit01.Animate("anim_hit_journalist_01", 1f);
					break;

				case "JOURNALIST_FRONT":
					_currentType.onCircleHit01.Animate("anim_hit_journalist_front_01", 1f);
					break;

				case "MIKE_ARREST":
					_currentType.onCircleHit01.Animate("anim_03_hit", 1f);
					break;

				case "SAMANTHA":
					_currentType.onCircleHit01.Animate("anim_hit_killer_01", 1f);
					_currentType.onCircleHit02.Animate("anim_hit_killer_02", 1f);
					break;

				case "UNKNOWN":
					_currentType.onCircleHit01.Animate("anim_hit_unknown1", 1f);
					break;

				case "INTRUDER":
					_currentType.onCircleHit01.Animate("anim_hit_intruder1", 1f);
					break;

				case "BROTHER":
					_currentType.onCircleHit01.Animate("anim_hit_brother_white_01", 1f);
					break;

				case "POLICEMAN":
					_currentType.onCircleHit01.Animate("anim_hit_policeman1", 1f);
					break;

				case "DOCTOR":
					_currentType.onCircleHit01.Animate("anim_hit_doctor_01", 1f);
					break;

				case "BODYGUARD":
					_currentType.onCircleHit01.Animate("anim_hit_bodyguard_01", 1f);
					break;

				case "UNKNOWN_BODYGUARD":
					_currentType.onCircleHit01.Animate("anim_hit_unknown_bodyguard_01", 1f);
					break;

				case "BODYGUARD_TWIN":
					_currentType.onCircleHit01.Animate("anim_hit_bodyguard_twin_01", 1f);
					break;

				case "TWIN_ALONE":
					_currentType.onCircleHit01.Animate("anim_hit_twin_alone_01", 1f);
					break;

				case "TWIN_MYSTERIO":
					_currentType.onCircleHit01.Animate("anim_hit_twin_mysterio_01", 1f);
					break;

				case "MYSTERIO":
					_currentType.onCircleHit01.Animate("anim_hit_mysterio_01", 1f);
					break;

				case "RICK":
					_currentType.onCircleHit01.Animate("anim_hit_rick_01", 1f);
					break;

				case "THOMAS_S4":
					_currentType.onCircleHit01.Animate("anim_hit_thomas_s4_01", 1f);
					break;

				case "RECEPTIONIST_S4":
					_currentType.onCircleHit01.Animate("anim_hit_receptionist_s4_01", 1f);
					break;

                case "JOO":
                    _currentType.onCircleHit01.Animate("anim_hit_joo_01", 1f);
                    break;

                case "GARTHY":
                    _currentType.onCircleHit01.Animate("anim_hit_garthy_01", 1f);
                    break;
                case "MSGARTHY":
                    _currentType.onCircleHit01.Animate("anim_hit_msgarthy_01", 1f);
                    break;
				}
			}
			else if(_circleHits == 2)
			{
				// The second round adds a ricochet sound on top of the shot.
				audioSystem.PlayEffect("pistol_rico");

				switch(mg_type)
				{
				case "MIKE":
					_currentType.onCircleHit02.Animate("anim_pistol", 1f);
					break;

				case "JOURNALIST":
					_currentType.onCircleHit02.Animate("anim_hit_journalist_02", 1f);
					break;

				case "JOURNALIST_FRONT":
					_currentType.onCircleHit02.Animate("anim_hit_journalist_front_02", 1f);
					break;

				case "UNKNOWN":
					_currentType.onCircleHit02.Animate("anim_hit_unknown2", 1f);
					break;

				case "INTRUDER":
					_currentType.onCircleHit02.Animate("anim_hit_intruder2", 1f);
					break;

				case "MIKE_ARREST":
					_currentType.onCircleHit02.Animate("anim_05_pistol", 1f);
					break;

				case "SAMANTHA":
					_currentType.onCircleHit01.Animate("anim_hit_killer_03", 1f);
					_currentType.onCircleHit02.Animate("anim_hit_killer_04", 1f);
					break;

				case "BROTHER":
					_currentType.onCircleHit02.Animate("anim_hit_brother_white_02", 1f);
					break;

				case "POLICEMAN":
					_currentType.onCircleHit02.Animate("anim_hit_policeman2", 1f);
					break;

				case "DOCTOR":
					_currentType.onCircleHit02.Animate("anim_hit_doctor_02", 1f);
					break;

				case "BODYGUARD":
					_currentType.onCircleHit02.Animate("anim_hit_bodyguard_02", 1f);
					break;

				case "UNKNOWN_BODYGUARD":
					_currentType.onCircleHit02.Animate("anim_hit_unknown_bodyguard_02", 1f);
					break;

				case "BODYGUARD_TWIN":
					_currentType.onCircleHit02.Animate("anim_hit_bodyguard_twin_02", 1f);
					break;

				case "TWIN_ALONE":
					_currentType.onCircleHit02.Animate("anim_hit_twin_alone_02", 1f);
					break;

				case "TWIN_MYSTERIO":
					_currentType.onCircleHit01.Animate("anim_hit_twin_mysterio_02", 1f);
					_currentType.onCircleHit02.Animate("anim_mysterio_body_twin", 1f);
					break;

				case "MYSTERIO":
					_currentType.onCircleHit02.Animate("anim_hit_mysterio_02", 1f);
					break;

				case "RICK":
					_currentType.onCircleHit02.Animate("anim_hit_rick_02", 1f);
					break;

				case "THOMAS_S4":
					_currentType.onCircleHit02.Animate("anim_hit_thomas_s4_02", 1f);
					break;

				case "RECEPTIONIST_S4":
					_currentType.onCircleHit02.Animate("anim_hit_receptionist_s4_02", 1f);
					break;

                case "JOO":
                    _currentType.onCircleHit02.Animate("anim_hit_joo_02", 1f);
                    break;

                case "GARTHY":
                    _currentType.onCircleHit02.Animate("anim_hit_garthy_02", 1f);
                    break;

				case "MSGARTHY":
                    _currentType.onCircleHit02.Animate("anim_hit_msgarthy_02", 1f);
                    break;
                }
            }

			bullet_shell.Animate("bullet_shell", 1f);
			
			// The 1.25 s delay lets the hit animation play before the circle fades.
			Invoke("OnCircleHitAnimEnd", 1.25f);
		}
	}

	/// <summary>
	/// After the first round, hands over to the bar phase one second later, through the bar
	/// tutorial for MIKE; after the second, moves to OnMgFinished. Either way input is blocked for
	/// that second.
	/// </summary>
	void OnCircleHitAnimEnd()
	{
		circle.FadeOut(0.3f, 0f, -1f, true);

		for(int i = 0; i < circle_points.Length; i++)
		{
			circle_points[i].FadeOut(0.3f, 0f, -1f, true);
		}

		if(_circleHits < 2)
		{
			game.DisableInputFor(1f);

			if(mg_type == "MIKE")
			{
				Invoke("ShowBarTutorial", 1f);
			}
			else
			{
				Invoke("StartBarPhase", 1f);
			}
		}
		else
		{
			game.DisableInputFor(1f);

			Invoke("OnMgFinished", 1f);
		}
	}

	/// <summary>
	/// A miss keeps the phase at CIRCLE, shakes the camera, flashes red, plays the variant's hit-us
	/// animation and restarts the round after 0.5 s, so a miss after the first correct click costs
	/// that click.
	/// </summary>
	void OnCircleMiss()
	{
		circle.Animate(4, 1f);

		game.CameraShake(.5f, .4f, 0f);
		
		red.Animate(1, 1f);

		Invoke("RestartCircleCycle", 0.5f);

		audioSystem.PlayEffect("pistol_shot");

		switch(mg_type)
		{
		case "MIKE":
			_currentType.onCircleMiss.Animate("pow_mike", 1f);
			break;

		case "JOURNALIST":
			_currentType.onCircleMiss.Animate("anim_journalist_hit_us_01", 1f);
			break;

		case "JOURNALIST_FRONT":
			_currentType.onCircleMiss.Animate("anim_journalist_front_hit_us_01", 1f);
			break;

		case "UNKNOWN":
			_currentType.onCircleMiss.Animate("anim_unknown_hit_us", 1f);
			break;

		case "INTRUDER":
			_currentType.onCircleMiss.Animate("anim_intruder_hit_us", 1f);
			break;

		case "MIKE_ARREST":
			_currentType.onCircleMiss.Animate("anim_02_pow", 1f);
			break;

		case "SAMANTHA":
			_currentType.onCircleMiss.Animate("anim_hit_us_01", 1f);
			break;

		case "BROTHER":
			_currentType.onCircleMiss.Animate("anim_brother_white_hit_us", 1f);
			break;

		case "POLICEMAN":
			_currentType.onCircleMiss.Animate("anim_policeman_hit_us", 1f);
			break;

		case "DOCTOR":
			_currentType.onCircleMiss.Animate("anim_doctor_hit_us", 1f);
			break;

		case "BODYGUARD":
			_currentType.onCircleMiss.Animate("anim_bodyguard_hit_us", 1f);
			break;

		case "UNKNOWN_BODYGUARD":
			_currentType.onCircleMiss.Animate("anim_unknown_bodyguard_hit_us", 1f);
			break;

		case "BODYGUARD_TWIN":
			_currentType.onCircleMiss.Animate("anim_bodyguard_twin_hit_us", 1f);
			break;

		case "TWIN_ALONE":
			_currentType.onCircleMiss.Animate("anim_twin_alone_hit_us", 1f);
			break;

		case "MYSTERIO":
			_currentType.onCircleMiss.Animate("anim_mysterio_hit_us", 1f);
			break;

		case "TWIN_MYSTERIO":
			_currentType.onCircleMiss.Animate("anim_twin_mysterio_hit_us", 1f);
			break;

		case "RICK":
			_currentType.onCircleMiss.Animate("anim_rick_hit_us", 1f);
			break;

		case "THOMAS_S4":
			_currentType.onCircleMiss.Animate("anim_thomas_s4_hit_us", 1f);
			break;

		case "RECEPTIONIST_S4":
			_currentType.onCircleMiss.Animate("anim_receptionist_s4_hit_us", 1f);
			break;

        case "JOO":
            _currentType.onCircleMiss.Animate("anim_joo_hit_us", 1f);
            break;
        case "GARTHY":
            _currentType.onCircleMiss.Animate("anim_garthy_hit_us", 1f);
            break;
        case "MSGARTHY":
            _currentType.onCircleMiss.Animate("anim_msgarthy_hit_us", 1f);
            break;
		}
	}

	/// <summary>
	/// Discards the round's progress: the session count returns to 0, the circle FX replays (1 in
	/// the first round, random afterwards) and all markers return to their parked position.
	/// </summary>
	void RestartCircleCycle()
	{
		_circleSessionHits = 0;

		if(_circleHits == 0)
		{
			circle.AnimateFx(1, 1f);
		}
		else
		{
			circle.AnimateFx(circleAnimNumbers[Random.Range(0, circleAnimNumbers.Length)], 1f);
		}
		
		for(int i = 0; i < circle_points.Length; i++)
		{
			circle_points[i].transform.position = new Vector3(4, -8, 30);
			circle_points[i].FadeIn(0.3f, 1f, -1f);
		}
	}

	/// <summary>
	/// A single bar hit ends the bar phase: the bar hides, the phase becomes NONE, the variant's
	/// first bar element moves by a per-variant x offset over one second and the second plays its
	/// animation. The bar only follows the first circle round, so _circleHits is 1 here and the
	/// final circle round starts 1.5 s later.
	/// </summary>
	void OnBarHit()
	{
		audioSystem.PlayEffect("mg_correct_click");

		_barHits++;

		_aimInBar = false;

		bar.Hide(0f, true);

		_currentPhase = Phase.NONE;

		switch(mg_type)
		{
		case "MIKE":
			// SAMANTHA and BODYGUARD_TWIN have no case here, so their first bar element does not
			// move.
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(4.01f, 0, 0), true);
			break;
		case "JOURNALIST":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.25f, 0, 0), true);
			break;
		case "INTRUDER":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "UNKNOWN":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "JOURNALIST_FRONT":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "MIKE_ARREST":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "BROTHER":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "POLICEMAN":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "DOCTOR":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "BODYGUARD":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "UNKNOWN_BODYGUARD":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.51f, 0, 0), true);
			break;
		case "TWIN_ALONE":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "TWIN_MYSTERIO":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "MYSTERIO":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "RICK":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "THOMAS_S4":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "RECEPTIONIST_S4":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "JOO":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "GARTHY":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		case "MSGARTHY":
			_currentType.onBarHit01.AnimateMove(1f, new Vector3(0.21f, 0, 0), true);
			break;
		}
		
		audioSystem.PlayEffect("pistol_shot");

		switch(mg_type)
		{
		case "MIKE":
			_currentType.onBarHit02.Animate("pow_mike", 1f);
			break;

		case "JOURNALIST":
			_currentType.onBarHit02.Animate("anim_journalist_hit_us_01", 1f);
			break;

		case "JOURNALIST_FRONT":
			_currentType.onBarHit02.Animate("anim_journalist_front_hit_us_01", 1f);
			break;

		case "UNKNOWN":
			_currentType.onBarHit02.Animate("anim_unknown_hit_us", 1f);
			break;

		case "INTRUDER":
			_currentType.onBarHit02.Animate("anim_intruder_hit_us", 1f);
			break;

		case "MIKE_ARREST":
			_currentType.onBarHit02.Animate("anim_02_pow", 1f);
			break;

		case "SAMANTHA":
			_currentType.onBarHit02.Animate("anim_hit_us_01", 1f);
			break;

		case "BROTHER":
			_currentType.onBarHit02.Animate("anim_brother_white_hit_us", 1f);
			break;

		case "POLICEMAN":
			_currentType.onBarHit02.Animate("anim_policeman_hit_us", 1f);
			break;

		case "DOCTOR":
			_currentType.onBarHit02.Animate("anim_doctor_hit_us", 1f);
			break;

		case "BODYGUARD":
			_currentType.onBarHit02.Animate("anim_bodyguard_hit_us", 1f);
			break;

		case "UNKNOWN_BODYGUARD":
			_currentType.onBarHit02.Animate("anim_unknown_bodyguard_hit_us", 1f);
			break;

		case "BODYGUARD_TWIN":
			_currentType.onBarHit02.Animate("anim_bodyguard_twin_hit_us", 1f);
			break;

		case "TWIN_ALONE":
			_currentType.onBarHit02.Animate("anim_twin_alone_hit_us", 1f);
			break;

		case "TWIN_MYSTERIO":
			_currentType.onBarHit02.Animate("anim_twin_mysterio_hit_us", 1f);
			break;

		case "MYSTERIO":
			_currentType.onBarHit02.Animate("anim_mysterio_hit_us", 1f);
			break;

		case "RICK":
			_currentType.onBarHit02.Animate("anim_rick_hit_us", 1f);
			break;

		case "THOMAS_S4":
			_currentType.onBarHit02.Animate("anim_thomas_s4_hit_us", 1f);
			break;

		case "RECEPTIONIST_S4":
			_currentType.onBarHit02.Animate("anim_receptionist_s4_hit_us", 1f);
			break;

        case "JOO":
            _currentType.onBarHit02.Animate("anim_joo_hit_us", 1f);
            break;
        case "GARTHY":
            _currentType.onBarHit02.Animate("anim_garthy_hit_us", 1f);
            break;
        case "MSGARTHY":
            _currentType.onBarHit02.Animate("anim_msgarthy_hit_us", 1f);
            break;
        }

		camera_a.Animate("tree", 1f);

		if(_circleHits < 2)
		{
			Invoke("SecondCirclePhase", 1.5f);
		}
	}

	/// <summary>
	/// Invoke target that starts the final circle round after a bar hit.
	/// </summary>
	void SecondCirclePhase()
	{
		StartCirclePhase(1);
	}

	/// <summary>
	/// A bar miss only plays feedback; the phase and all counts stay unchanged.
	/// </summary>
	void OnBarMiss()
	{
		audioSystem.PlayEffect("pistol_shot");
		
		switch(mg_type)
		{
		case "MIKE":
			_currentType.onBarMiss.Animate("pow_mike", 1f);
			break;
			
		case "JOURNALIST":
			_currentType.onBarMiss.Animate("anim_journalist_hit_us_01", 1f);
			break;
			
		case "UNKNOWN":
			_currentType.onBarMiss.Animate("anim_unknown_hit_us", 1f);
			break;
			
		case "MIKE_ARREST":
			_currentType.onBarMiss.Animate("anim_02_pow", 1f);
			break;
			
		case "INTRUDER":
			_currentType.onBarMiss.Animate("anim_intruder_hit_us", 1f);
			break;
			
		case "SAMANTHA":
			_currentType.onBarMiss.Animate("anim_hit_us_01", 1f);
			break;
			
		case "JOURNALIST_FRONT":
			_currentType.onBarMiss.Animate("anim_journalist_front_hit_us_01", 1f);
			break;

		case "BROTHER":
			_currentType.onBarMiss.Animate("anim_brother_white_hit_us", 1f);
			break;
			
		case "POLICEMAN":
			_currentType.onBarMiss.Animate("anim_policeman_hit_us", 1f);
			break;

		case "DOCTOR":
			_currentType.onBarMiss.Animate("anim_doctor_hit_us", 1f);
			break;

		case "BODYGUARD":
			_currentType.onBarMiss.Animate("anim_bodyguard_hit_us", 1f);
			break;

		case "UNKNOWN_BODYGUARD":
			_currentType.onBarMiss.Animate("anim_unknown_bodyguard_hit_us", 1f);
			break;

		case "BODYGUARD_TWIN":
			_currentType.onBarMiss.Animate("anim_bodyguard_twin_hit_us", 1f);
			break;

		case "TWIN_ALONE":
			_currentType.onBarMiss.Animate("anim_twin_alone_hit_us", 1f);
			break;

		case "TWIN_MYSTERIO":
			_currentType.onBarMiss.Animate("anim_twin_mysterio_hit_us", 1f);
			break;

		case "MYSTERIO":
			_currentType.onBarMiss.Animate("anim_mysterio_hit_us", 1f);
			break;

		case "RICK":
			_currentType.onBarMiss.Animate("anim_rick_hit_us", 1f);
			break;

		case "THOMAS_S4":
			_currentType.onBarMiss.Animate("anim_thomas_s4_hit_us", 1f);
			break;

		case "RECEPTIONIST_S4":
			_currentType.onBarMiss.Animate("anim_receptionist_s4_hit_us", 1f);
			break;

        case "JOO":
            _currentType.onBarMiss.Animate("anim_joo_hit_us", 1f);
            break;
        case "GARTHY":
            _currentType.onBarMiss.Animate("anim_garthy_hit_us", 1f);
            break;
        case "MSGARTHY":
            _currentType.onBarMiss.Animate("anim_msgarthy_hit_us", 1f);
            break;
        }

		game.CameraShake(.5f, .4f, 0f);

		red.Animate(1, 1f);
	}

	/// <summary>
	/// Blocks input for one more second and then calls OnMgEnd, giving 1.25 + 1 + 1 = 3.25 s from
	/// the final circle hit to the end.
	/// </summary>
	void OnMgFinished()
	{
		game.DisableInputFor(1f);
		Invoke("OnMgEnd", 1f);
	}

	/// <summary>
	/// Public aim callbacks: each pair sets or clears the flag that OnUpdate checks when a click
	/// arrives; OnBarEnterCircle and OnBarExitCircle drive the bar flag.
	/// </summary>
	public void OnAimEnterCircle()
	{
		_aimInCircle = true;
	}

	public void OnAimExitCircle()
	{
		_aimInCircle = false;
	}

	public void OnBarEnterCircle()
	{
		_aimInBar = true;
	}

	public void OnBarExitCircle()
	{
		_aimInBar = false;
	}

	//OnHelpPressed + Handle Phases
	protected override void OnHelpButtonPointerUp ()
	{
		// In CIRCLE the tutorial holder shows the circle panel; in BAR the bar tutorial opens,
		// which also sets shownBarTut. _tutorial is set in every phase, so clicks pause until the
		// holder is released.
		if(_currentPhase == Phase.CIRCLE)
		{
			Element("tutorial_holder").GroupFadeIn(0.3f, 1f, -1);
			Element("tut_bar_holder").Hide(0f, true);
			Element("tut_circle_holder").GroupFadeIn(0.3f, 1f, -1);
		}
		else if(_currentPhase == Phase.BAR)
		{
			ShowBarTutorial();
		}

		_tutorial = true;
	}

	/// <summary>
	/// Runs when the tutorial holder is released and decides what starts next. With no flags set it
	/// starts the first circle phase; once the bar tutorial has been shown after the first phase,
	/// it starts the bar phase once. In any other state it only clears _tutorial. For non-MIKE
	/// variants, help opened during the bar phase sets shownBarTut, so releasing it runs
	/// StartBarPhase once more.
	/// </summary>
	protected override void OnTutorialHolderPointerUp ()
	{
		base.OnTutorialHolderPointerUp ();

		if(!shownBarTut && !tutPh1 && !tutPh2)
		{
			tutPh1 = true;

			StartCircle();
		}
		else if(shownBarTut && !tutPh2 && tutPh1)
		{
			tutPh2 = true;

			StartBarPhase();
		}

		// Cleared last, so it overrides the _tutorial flag set inside StartBarPhase for MIKE.
		_tutorial = false;
	}

	/// <summary>
	/// Shows the bar panel of the tutorial holder and pauses clicks. For MIKE, OnCircleHitAnimEnd
	/// calls this instead of StartBarPhase, and releasing the holder then starts the bar phase.
	/// </summary>
	public void ShowBarTutorial()
	{
		Element("tutorial_holder").GroupFadeIn(0.3f, 1f, -1);
		Element("tut_bar_holder").GroupFadeIn(0.3f, 1f, -1);
		Element("tut_circle_holder").Hide(0f, true);

		_tutorial = true;

		shownBarTut = true;
	}

    protected override void OnDestroy ()
	{
		// Unload(true) also destroys assets loaded from the bundle, including those the
		// instantiated opponent uses. If loading never finished, typeBundle is null here.
		if(typeBundle != null)
			typeBundle.Unload(true);
	}
}
