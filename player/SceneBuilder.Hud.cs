// The player's scene builder: the HUD (QnHudController) as its prefab holds it: panels, buttons, the
// hidden-object parts and the cheats menu.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
	// The HUD object carrying QnHudController, its panels and buttons as its prefab holds them.
	private static GameObject BuildHud()
	{
		GameObject hud = new GameObject("hud");
		hud.SetActive(false);
		QnHudController controller = hud.AddComponent<QnHudController>();
		controller._shop = BuildShop(hud.transform);
		Fill(controller, hud.transform, 2, true);
		// Pressable elements of the HUD whose names do not say button.
		foreach (QnElement pressable in new[] { controller._objectiveInfoEvent, controller._questionDialogYes, controller._questionDialogNo })
		{
			pressable.gameObject.AddComponent<QnDefaultEvent>();
		}
		// The question dialog is shown only when asked (a shooting mini-game ignores shots while it is).
		controller._questionDialog.hideOnStart = true;
		// The settings' toggles and the language menu's German button call the HUD as the prefab
		// wires them.
		controller._sfxToggle.OnClick.AddListener(controller.ToggleSFX);
		controller._musicToggle.OnClick.AddListener(controller.ToggleMusic);
		controller._cellularDataToggle.OnClick.AddListener(controller.ToggleCellularData);
		QnDefaultEvent german = (QnDefaultEvent)Placeholder(typeof(QnDefaultEvent), "language_de", controller._languageMenu.transform, 0, true);
		german.OnClick.AddListener(() => controller.ChangeLanguage("de"));
		// The back portal's click leads back to its destination.
		controller._backPortal.OnClick.AddListener(controller._backPortal.Click);
		// The objectives panel's type icons, one for each QnObjective.ObjectiveIcon.
		controller._objectiveIcons = Icons(typeof(QnObjective.ObjectiveIcon));
		BuildRewards(controller);
		BuildHo(controller);
		BuildCheats(controller);
		return hud;
	}

	// The HUD's cheats menu (QnCheats): the holders of its chapter and gameplay buttons, its reset
	// button, and the two button prefabs (the label in the first child), kept under an inactive
	// object as a prefab is kept out of the scene. The HUD's cheats button switches the menu's object
	// on (the menu switches it off in Start) and toggles the menu.
	private static void BuildCheats(QnHudController hud)
	{
		QnCheats cheats = (QnCheats)Placeholder(typeof(QnCheats), "cheats", hud.transform, 0, true);
		GameObject prefabs = new GameObject("cheat_prefabs", typeof(RectTransform));
		prefabs.transform.SetParent(hud.transform, false);
		prefabs.SetActive(false);
		cheats.button = CheatButton("chapter_button", prefabs.transform, true);
		cheats.gameplay_button = CheatButton("gameplay_button", prefabs.transform, false);
		Fill(cheats, cheats.transform, 1, true);
		QnDefaultEvent reset = (QnDefaultEvent)Placeholder(typeof(QnDefaultEvent), "reset_progress_button", cheats.transform, 0, true);
		reset.OnClick.AddListener(cheats.ResetProgress);
		QnDefaultEvent toggle = (QnDefaultEvent)Placeholder(typeof(QnDefaultEvent), "cheats_button", hud.transform, 0, true);
		toggle.OnClick.AddListener(() => cheats.gameObject.SetActive(true));
		toggle.OnClick.AddListener(hud.ToggleCheats);
	}

	private static GameObject CheatButton(string name, Transform parent, bool chapter)
	{
		QnCheatGameplay button = (QnCheatGameplay)Placeholder(typeof(QnCheatGameplay), name, parent, 0, true);
		new GameObject("label", typeof(RectTransform), typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
		OnClick(button.gameObject.AddComponent<QnDefaultEvent>(), chapter ? (UnityEngine.Events.UnityAction)button.GoToChapter : button.GoToGameplayAction);
		return button.gameObject;
	}

	// The HUD's hidden-object parts: six list slots (names on the default list, silhouettes on
	// theirs), each in a frame whose clips fill (anim_03), replace (anim_01) or empty (anim_02) it;
	// the parts a round shows (hint and magnet buttons); the location dialog (QnLocationInfo) whose
	// Play enters the location; the results (QnHoScoreInfo, five stars) whose buttons lead back to
	// the map or play again; the magnet's collider that follows the finger; the clips of the
	// banners and markers.
	private static void BuildHo(QnHudController hud)
	{
		hud._hoItems = new TextMeshProUGUI[6];
		hud._hoSilItems = new QnElement[6];
		for (int i = 0; i < hud._hoItems.Length; i++)
		{
			hud._hoItems[i] = Slot("ho_item_" + (i + 1).ToString("D2"), hud._hoDefault.transform).AddComponent<TextMeshProUGUI>();
			GameObject silouette = Slot("ho_sil_item_" + (i + 1).ToString("D2"), hud._hoSilouette.transform);
			silouette.AddComponent<Image>();
			hud._hoSilItems[i] = silouette.AddComponent<QnElement>();
		}
		hud._ho = new[] { hud._hint.gameObject, hud._qnMagnet.gameObject };

		QnLocationInfo info = hud._hoSearch.gameObject.AddComponent<QnLocationInfo>();
		Fill(info, info.transform, 1, true);
		Button("enter_location_button", info.transform, () => hud.EnterLocation());

		QnHoScoreInfo results = hud._hoScoreInfo.gameObject.AddComponent<QnHoScoreInfo>();
		Fill(results, results.transform, 1, true);
		results.star = Elements(typeof(QnElement), "star", 5, results.transform);
		results.puff.gameObject.AddComponent<ParticleSystem>();
		foreach (QnElement back in new[] { results.continueButton, results.continueButtonGreen })
		{
			OnClick(back.GetComponent<QnEvent>(), hud.ExitHO);
		}
		Button("replay_button", results.transform, hud.ReplayHO);

		hud._magnet.gameObject.AddComponent<QnFingerFollow>().additional = hud._magnetCollider;
		hud._magnetCollider.tag = "Magnet";
		hud._magnetCollider.GetComponent<BoxCollider2D>().isTrigger = true;
		hud._magnetCollider.GetComponent<BoxCollider2D>().enabled = false;

		foreach (QnElement animated in new[] { hud._hoSearch, hud._hoScoreInfo, hud._sceneCompleted, hud._hoMiss, hud._hoScoreText })
		{
			Clips(animated.gameObject, 3);
		}
	}

	private static GameObject Slot(string name, Transform parent)
	{
		GameObject frame = new GameObject(name + "_frame", typeof(RectTransform));
		frame.transform.SetParent(parent, false);
		Clips(frame, 3);
		GameObject slot = new GameObject(name, typeof(RectTransform));
		slot.transform.SetParent(frame.transform, false);
		return slot;
	}
}
