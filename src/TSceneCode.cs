using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scene scripts. It sits on the scene's root object, which is named after the scene
/// and is itself a QnElement. Awake collects the scene's elements before the scene's saved state
/// is loaded (sceneLoaded runs after Awake and before Start). Start runs OnInit, then OnOpen, and
/// then hides the loading screen unless the scene asked to keep it. Update fires this scene's
/// signals, then OnUpdate.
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
		// A scene that keeps the loading screen up asks for it in OnInit or OnOpen.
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

		OnInit();
		OnOpen();

		if (!glbs.keepLoadingShown)
		{
			hud.FadeFromBlack();
			hud.HideLoading();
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
	/// Reached from the "skip_button" element. Nothing to skip here; skipping a mini-game comes
	/// with the end of mini-games.
	/// </summary>
	protected virtual void OnSkipButtonPointerUp() {}
}
