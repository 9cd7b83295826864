using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scene scripts. It sits on the scene's root object, which is named after the scene
/// and is itself a QnElement. Awake collects the scene's elements before the scene's saved state
/// is loaded (sceneLoaded runs after Awake and before Start). Start registers the scene's sounds,
/// runs OnInit, then OnOpen, then hides the loading screen unless the scene asked to keep it; a
/// sub-scene entered from its case map gets the back portal, and a case map runs its chapter's
/// story. Update fires this scene's signals, then OnUpdate.
/// </summary>
public class TSceneCode : QnBehaviour
{
	public static TSceneCode Instance;

	/// <summary>
	/// Every QnElement of the scene, inactive ones included. Scenes add the elements they create
	/// at run time.
	/// </summary>
	public List<QnElement> elements = new List<QnElement>();

	/// <summary>
	/// The chapter's story, held by the chapter's case map ("NN_00"); other scenes hold none.
	/// </summary>
	public QnGameplay gameplay;

	/// <summary>
	/// The item of the active clue objective whose location is this scene, otherwise empty.
	/// </summary>
	protected string _clueItem = string.Empty;
	protected string _activeSceneName = string.Empty;

	protected QnGlobals glbs
	{
		get { return TGlobalSingleton<QnGlobals>.Instance; }
	}

	private void Awake()
	{
		Instance = this;
		_activeSceneName = gameObject.scene.name;

		elements.Clear();
		foreach (QnElement element in Resources.FindObjectsOfTypeAll<QnElement>())
		{
			if (element.gameObject.scene.name == _activeSceneName)
			{
				elements.Add(element);
			}
		}
	}

	private void Start()
	{
		// An action scheduled in the scene before keeps the loading screen only through its switch.
		glbs.keepLoadingShown = false;

		_clueItem = string.Empty;
		foreach (Objective objective in glbs.GetObjectives())
		{
			if (objective.type == Objective.ObjectiveType.CLUE && objective.location == _activeSceneName && glbs.IsObjectiveActive(objective))
			{
				_clueItem = objective.item;
			}
		}

		game.sceneClosingCallback += SceneClosing;
		audioSystem.OnLevelLoaded(_activeSceneName);

		OnInit();
		OnOpen();

		QnSceneInfo sceneInfo = FindObjectOfType<QnSceneInfo>();
		if (sceneInfo && sceneInfo.sceneType == QnSceneInfo.SceneType.HO)
		{
			StartHo();
		}
		else
		{
			hud.HideHOHUD();
		}

		// A scene that keeps the loading screen up (asked in OnInit or OnOpen) hides it itself.
		if (!glbs.keepLoadingShown)
		{
			hud.FadeFromBlack();
			hud.HideLoading();
		}
		Debug.Log("[TSceneCode] Opened " + _activeSceneName + (glbs.keepLoadingShown ? ", loading screen kept" : ", loading screen hidden"));
		glbs.keepLoadingShown = false;

		// A chapter's sub-scene entered from the chapter's case map; the portal leads back there.
		string chapter = _activeSceneName.Substring(0, 2);
		if (chapter != "00" && _activeSceneName.Substring(3, 2) != "00" && QnGlobals.LastScene == glbs.GetCaseMapLevel(chapter))
		{
			hud.ShowBackPortal();
		}

		if (gameplay)
		{
			hud.EnableObjectivesInfo();
			UpdateObjectives();
			// The chapter's current action is the one scheduled for its map; a new chapter starts
			// with the first. A scheduled one is started again unless it is under way (it is not
			// after a load).
			QnGameAction action;
			bool scheduled = glbs.pendingActions.TryGetValue(_activeSceneName, out action);
			if (!scheduled && gameplay.actions.Count > 0)
			{
				action = gameplay.actions[0];
			}
			if (action != null && (!scheduled || action != glbs.pendingAction) && !glbs.IsChapterComplete())
			{
				StartAction(action);
			}
		}
	}

	private void Update()
	{
		glbs.ProcessSignals(_activeSceneName, this, Time.deltaTime);
		OnUpdate();
	}

	/// <summary>
	/// QnGame calls this when it starts leaving the scene. Subclasses override OnClose without a
	/// base call, so the subscription is dropped here.
	/// </summary>
	private void SceneClosing()
	{
		game.sceneClosingCallback -= SceneClosing;
		OnClose();
	}

	/// <summary>
	/// Makes the action the map's current one and starts it by its type.
	/// </summary>
	private void StartAction(QnGameAction action)
	{
		glbs.ScheduleAction(_activeSceneName, action);
		switch (action.type)
		{
			case QnGameAction.QnGameActionType.DIALOG:
				game.ShowCharacterDialog(action.name);
				break;
			case QnGameAction.QnGameActionType.MINIGAME:
				// The mini-game reads its parameters from the pending action.
				game.SwitchScene(action.name);
				break;
			case QnGameAction.QnGameActionType.OBJECTIVE:
				Objective objective = gameplay.objectives.objectives.Find(o => o.name == action.name);
				if (objective.type == Objective.ObjectiveType.CLUE)
				{
					glbs.AddObjectiveInvestigation(objective.name, objective.location, objective.item, objective.imageId);
				}
				else if (objective.type == Objective.ObjectiveType.TIMED)
				{
					glbs.AddObjectiveTimed(objective.name, objective.time, objective.cashCost, objective.imageId);
				}
				else
				{
					glbs.AddObjective(objective.name, objective.starCount, objective.time, objective.cashCost, objective.type, objective.imageId);
				}
				UpdateObjectives();
				break;
			case QnGameAction.QnGameActionType.LOCATION_UNLOCK:
				QnLocation location = Element(action.name).GetComponent<QnLocation>();
				hud.ShowUnlockLocationDialog(location.GetActualLocationName(), location.thumbnail);
				break;
			case QnGameAction.QnGameActionType.CHAPTER_END:
				glbs.SetNewChapterCountdown(gameplay.nextChapterTime, gameplay.nextChapterCost);
				break;
			case QnGameAction.QnGameActionType.CUSTOM:
				SendMessage(action.name);
				break;
		}
	}

	/// <summary>
	/// The signal that the map's current action is done (a dialog's or mini-game's end, a completed
	/// objective, an unlocked location): the next action of the chapter starts.
	/// </summary>
	protected IEnumerator OnActionComplete(string actionId)
	{
		glbs.RemoveAction(_activeSceneName);
		UpdateObjectives();
		int index = gameplay.actions.FindIndex(a => a.id == actionId);
		if (index >= 0 && index + 1 < gameplay.actions.Count)
		{
			StartAction(gameplay.actions[index + 1]);
		}
		yield break;
	}

	/// <summary>
	/// Invoked by name when a mini-game is won: it counts, and the case map hears that its action is
	/// done, as SceneDialog.OnDialogEnd does for dialogs.
	/// </summary>
	protected void OnMgEnd()
	{
		string targetScene = glbs.GetCaseMapLevel(glbs.CurrentChapter.ToString("D2"));

		glbs.UpdateMgsCompleted();
		Signal(targetScene, "OnActionComplete", glbs.pendingAction.id);
		game.SwitchScene(targetScene);
	}

	/// <summary>
	/// The HUD's objectives panel, with this chapter's objective data.
	/// </summary>
	private void UpdateObjectives()
	{
		if (gameplay)
		{
			hud.UpdateObjectives(gameplay.objectives);
		}
	}

	/// <summary>
	/// The unlock dialog of a LOCATION_UNLOCK action was closed: the location opens on the map.
	/// </summary>
	private void FinishLocationUnlock()
	{
		QnLocation location = Element(glbs.pendingAction.name).GetComponent<QnLocation>();
		location.Enable();
		location.PlayUnlockAnim();
		// The story goes on once the pin's unlock animation has played and the backdrop has faded.
		glbs.Signal(_activeSceneName, "OnActionComplete", 1f, glbs.pendingAction.id);
	}

	/// <summary>
	/// The cheats menu lists this chapter's actions; GoToGameplayAction jumps to one of them.
	/// </summary>
	private void ShowGameplayCheat()
	{
		if (gameplay)
		{
			hud.UpdateCheatGameplay(gameplay);
		}
	}

	private void GoToGameplayAction(string id)
	{
		if (gameplay)
		{
			glbs.RemoveAction(_activeSceneName);
			StartAction(gameplay.actions.Find(a => a.id == id));
		}
	}

	/// <summary>
	/// The HUD's cutscene (PlayVideo) played to its end: the video goes and input comes back.
	/// </summary>
	private void OnCutsceneComplete()
	{
		hud._video.Hide(0f, true);
		game.disabledInput = false;
	}

	/// <summary>
	/// The hidden-object tutorial: after the zoom steps comes the hint, and the first drag ends
	/// the scroll step.
	/// </summary>
	private void ContinueHintTutorial()
	{
		hud.ShowHintTutorial();
	}

	private void HideZoomScrollTutorial()
	{
		hud.HideZoomScrollTutorial();
	}

	#region Hidden-object round

	// The round's items: those on the list (or all of a collection) and those waiting for a slot.
	private List<QnHoItem> _hoListed = new List<QnHoItem>();
	private List<QnHoItem> _hoWaiting = new List<QnHoItem>();
	private int _hoItemCount;
	private int _hoMisses;
	private int _hoCombo;
	private float _hoLastFind;
	private float _hoStartTime;

	/// <summary>
	/// The round of a scene whose QnSceneInfo says HO, for the location entered from the map: the
	/// HUD for its type lists as many of the scene's items (clue items aside) as it has slots; only
	/// listed items, and the item of the active clue objective, can be found.
	/// </summary>
	private void StartHo()
	{
		QnGlobals.HoType type = glbs.selectedLocation.type;
		_hoListed.Clear();
		_hoWaiting.Clear();
		foreach (QnElement element in elements)
		{
			QnHoItem item = element.GetComponent<QnHoItem>();
			if (item && !item.isClueItem)
			{
				item.Disable();
				_hoWaiting.Add(item);
			}
			else if (item && item.name != _clueItem)
			{
				// A clue item is found only while its clue objective is active.
				item.Disable();
			}
		}
		_hoItemCount = _hoWaiting.Count;
		_hoMisses = 0;
		_hoCombo = 0;
		_hoLastFind = float.NegativeInfinity;
		_hoStartTime = Time.time;

		hud.ShowHOHUD(type);
		hud.ResetHoScore();
		if (type == QnGlobals.HoType.COLLECTION)
		{
			hud.SetCollectionText(_activeSceneName);
			hud.UpdateHoCollectionCountText("0/" + _hoItemCount);
		}
		else if (type == QnGlobals.HoType.SCRAMBLED && !glbs.scrambleTutorialShown)
		{
			hud.ShowScrambleTutorial();
		}
		int slots = type == QnGlobals.HoType.COLLECTION ? _hoItemCount : hud._hoItems.Length;
		for (int i = 0; i < slots && _hoWaiting.Count > 0; i++)
		{
			if (type != QnGlobals.HoType.COLLECTION)
			{
				hud.SetHoItem(i, HoItemText(_hoWaiting[0]));
			}
			if (type == QnGlobals.HoType.SILOUETTE)
			{
				hud.SetHoSilItem(i, _hoWaiting[0].silouette);
			}
			ListNextHoItem();
		}
		InvokeRepeating("WobbleHint", QnGame.HINT_WOBBLE_TIME, QnGame.HINT_WOBBLE_TIME);
	}

	/// <summary>
	/// The listed text of an item: its localized name (the HUD scrambles it for SCRAMBLED).
	/// </summary>
	private string HoItemText(QnHoItem item)
	{
		return game.GetLocalText(item.name);
	}

	private QnHoItem ListNextHoItem()
	{
		QnHoItem item = _hoWaiting[0];
		_hoWaiting.RemoveAt(0);
		_hoListed.Add(item);
		item.Enable();
		return item;
	}

	/// <summary>
	/// Sent by a tapped QnHoItem. A find within COMBO_TIME of the last raises the multiplier (up
	/// to MAX_COMBO) and restarts the combo bar; the item flies to its slot, which takes the next
	/// waiting item or empties. A clue item shows its clue and completes its objective.
	/// </summary>
	private void HoItemFound(QnHoItem item)
	{
		if (item.isClueItem)
		{
			Objective clue = glbs.GetObjectives().Find(o => o.type == Objective.ObjectiveType.CLUE && o.item == item.name);
			hud.ShowScoreText(item, -1);
			glbs.CompleteObjective(clue.name, null);
			hud.PauseHo();
			// Saving clears the objective's popup on the way here; the objectives panel keeps it.
			hud.ShowHoClueWindow(glbs.currentObjective, game.GetLocalText("objective_" + QnUtil.ConvertLowerCase(clue.name)));
			OnHoItemFound(item);
			return;
		}

		_hoCombo = Time.time - _hoLastFind <= QnGame.COMBO_TIME ? Mathf.Min(_hoCombo + 1, QnGame.MAX_COMBO) : 1;
		_hoLastFind = Time.time;
		hud.UpdateHoScore(QnGame.ITEM_SCORE * _hoCombo);
		hud.ShowScoreText(item, _hoCombo);
		hud.StartHoBarCountdown();
		CancelInvoke("WobbleHint");
		InvokeRepeating("WobbleHint", QnGame.HINT_WOBBLE_TIME, QnGame.HINT_WOBBLE_TIME);

		_hoListed.Remove(item);
		QnHoItem next = _hoWaiting.Count > 0 ? ListNextHoItem() : null;
		string text = HoItemText(item);
		if (glbs.selectedLocation.type == QnGlobals.HoType.COLLECTION)
		{
			item.Element.Flyaway(QnUtil.CalculatePositionFromRectTransformToTransform(hud._canvas, hud._collectionFlyawayTarget.transform.position, Camera.main), 0.5f);
			hud.UpdateHoCollectionCountText((_hoItemCount - _hoListed.Count) + "/" + _hoItemCount);
		}
		else
		{
			item.Element.Flyaway(hud.GetHoItemFlyawayPosition(text), 0.5f);
			hud.UpdateHoItem(text, next ? HoItemText(next) : string.Empty, next ? next.silouette : null);
			if (next)
			{
				hud.UpdateHoItemText(text, HoItemText(next), next.silouette);
			}
		}
		item.Element.FadeOut(0.5f, 0f, -1f, true);
		foreach (QnElement part in item.additional)
		{
			part.FadeOut(0.5f, 0f, -1f, true);
		}

		OnHoItemFound(item);
		if (_hoListed.Count == 0)
		{
			StartCoroutine(FinishHo());
		}
	}

	/// <summary>
	/// The last item is found: the accuracy bonus (an item's score for each item less each miss)
	/// and the time bonus (an item's score for each item less each COMBO_TIME taken) join the
	/// score; the location's score, high score, stars and plays are stored; the scene-completed
	/// banner, then the results.
	/// </summary>
	private IEnumerator FinishHo()
	{
		CancelInvoke("WobbleHint");
		hud.HideHoBar();
		OnHoFinished();
		int seconds = (int)(Time.time - _hoStartTime);
		hud.SetAccuracyScore(QnGame.ITEM_SCORE * Mathf.Max(0, _hoItemCount - _hoMisses));
		hud.SetTimeScore(QnGame.ITEM_SCORE * Mathf.Max(0, _hoItemCount - seconds / QnGame.COMBO_TIME));
		glbs.UpdateLocationScore();
		glbs.UpdateLocationStarCount();
		hud.UpdateHoPlays();
		glbs.UpdateHiddenScenesCompleted();
		glbs.SaveLocation(glbs.selectedLocation);
		Debug.Log("[TSceneCode] " + _activeSceneName + " completed: score " + hud.HoScore() + ", stars " + glbs.selectedLocation.starCount);

		hud.ShowSceneCompleted();
		yield return new WaitForSeconds(2f);
		// The results offer "solve" when the location's clue objective or the chapter's current
		// objective can now be completed.
		hud.ShowHoScoreInfo(_clueItem != string.Empty ? glbs.GetObjectives().Find(o => o.item == _clueItem) : glbs.GetActiveObjective(0));
	}

	/// <summary>
	/// The hint button points at a listed item; the hint draws attention after HINT_WOBBLE_TIME
	/// without a find.
	/// </summary>
	private void OnHintPointerUp()
	{
		if (_hoListed.Count > 0 && !hud._hint.IsOnCooldown() && hud.UseHint())
		{
			hud.SendHintTo(_hoListed[0].transform.position);
		}
	}

	private void WobbleHint()
	{
		hud.WobbleHint();
	}

	/// <summary>
	/// The magnet button, once recharged, starts the magnet that pulls items for its active time.
	/// </summary>
	private void OnMagnetButtonPointerUp()
	{
		if (_hoListed.Count > 0 && !hud._qnMagnet.IsOnCooldown() && hud.UseMagnet())
		{
			hud.ActivateMagnet();
		}
	}

	#endregion

	/// <summary>
	/// The element whose object has this name, or null.
	/// </summary>
	public QnElement Element(string name)
	{
		for (int i = 0; i < elements.Count; i++)
		{
			if (elements[i] && elements[i].name == name)
			{
				return elements[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Fires signalName on the named scene's script with param at its next update there.
	/// </summary>
	protected void Signal(string scene, string signalName, string param)
	{
		glbs.Signal(scene, signalName, 0f, param);
	}

	/// <summary>
	/// The magnet step of the hidden-object tutorial.
	/// </summary>
	public void ShowMagnetTutorial()
	{
		hud.ShowMagnetTutorial();
	}

	protected virtual void OnInit() {}

	protected virtual void OnOpen() {}

	protected virtual void OnUpdate() {}

	protected virtual void OnClose() {}

	protected virtual void OnDestroy() {}

	protected virtual void OnHoFinished() {}

	protected virtual void OnHoItemFound(QnHoItem item) {}

	protected virtual void OnDialogEnd() {}

	/// <summary>
	/// A tap on the hidden-object background that was not a drag (after the HUD's miss marker): it
	/// scores nothing and costs accuracy.
	/// </summary>
	protected virtual void OnMissclickPointerDown()
	{
		_hoMisses++;
	}

	/// <summary>
	/// Tapping the tutorial holder puts it away; OnHelpButtonPointerUp brings it back.
	/// </summary>
	protected virtual void OnTutorialHolderPointerUp()
	{
		QnElement holder = Element("tutorial_holder");
		if (holder)
		{
			holder.GroupFadeOut();
		}
	}

	protected virtual void OnHelpButtonPointerUp()
	{
		QnElement holder = Element("tutorial_holder");
		if (holder)
		{
			holder.GroupFadeIn(0.3f, 1f, -1);
		}
	}

	/// <summary>
	/// Reached from a mini-game's "skip_button": the mini-game ends as if it were won.
	/// </summary>
	protected virtual void OnSkipButtonPointerUp()
	{
		OnMgEnd();
	}
}
