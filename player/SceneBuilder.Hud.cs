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
		BuildSettings(controller);
		BuildDialogs(controller);
		Fill(controller, hud.transform, 2, true);
		// Pressable elements of the HUD whose names do not say button.
		foreach (QnElement pressable in new[] { controller._objectiveInfoEvent, controller._blackBack })
		{
			pressable.gameObject.AddComponent<QnDefaultEvent>();
		}
		OnClick(controller._objectiveInfoEvent.GetComponent<QnEvent>(), controller.ToggleObjectivesInfo);
		OnClick(controller._exitButton.GetComponent<QnEvent>(), controller.ExitGame);
		// The backdrop shows only while a panel has assigned it.
		OnClick(controller._blackBack.GetComponent<QnEvent>(), controller.BlackBackClick);
		controller._blackBack.gameObject.SetActive(false);
		// The back portal's click leads back to its destination.
		controller._backPortal.OnClick.AddListener(controller._backPortal.Click);
		// The objectives panel's type icons, one for each QnObjective.ObjectiveIcon, and its slots,
		// each slot's button completing its objective.
		controller._objectiveIcons = Icons(typeof(QnObjective.ObjectiveIcon));
		controller._objectives.objectives = new QnElement[3];
		for (int i = 0; i < controller._objectives.objectives.Length; i++)
		{
			QnObjective slot = (QnObjective)Placeholder(typeof(QnObjective), "objective_" + (i + 1).ToString("D2"), controller._objectives.transform, 2, true);
			controller._objectives.objectives[i] = slot.gameObject.AddComponent<QnElement>();
			slot.buttonText.transform.SetParent(HudButton("objective_button", slot.transform, slot.CompleteObjective).transform, false);
		}
		BuildRewards(controller);
		BuildHo(controller);
		BuildCheats(controller);
		return hud;
	}

	// A pressable HUD element under parent whose click calls the actions, as the prefab wires it.
	private static QnElement HudButton(string name, Transform parent, params UnityEngine.Events.UnityAction[] actions)
	{
		QnDefaultEvent button = (QnDefaultEvent)Placeholder(typeof(QnDefaultEvent), name, parent, 0, true);
		foreach (UnityEngine.Events.UnityAction action in actions)
		{
			OnClick(button, action);
		}
		return button.GetComponent<QnElement>();
	}

	// A HUD panel; a hidden one stays switched off until the code shows it.
	private static QnElement HudPanel(string name, Transform parent, bool hidden)
	{
		QnElement panel = (QnElement)Placeholder(typeof(QnElement), name, parent, 0, true);
		panel.gameObject.SetActive(!hidden);
		return panel;
	}

	// The settings panel, opened by the settings button of the main menu's bar and hidden until
	// then (its clips only animate it): the main menu with the toggles (on in a new game), support
	// and achievements, and the language menu with a button for each language the data ships.
	private static void BuildSettings(QnHudController hud)
	{
		QnElement settings = HudPanel("settings", hud.transform, true);
		hud._mainSettingsMenu = HudPanel("main_settings_menu", settings.transform, false);
		hud._languageMenu = HudPanel("language_menu", settings.transform, false);
		hud._musicToggle = Toggle("music_toggle", hud._mainSettingsMenu.transform, hud.ToggleMusic);
		hud._sfxToggle = Toggle("sfx_toggle", hud._mainSettingsMenu.transform, hud.ToggleSFX);
		hud._cellularDataToggle = Toggle("cellular_data_toggle", hud._mainSettingsMenu.transform, hud.ToggleCellularData);
		HudButton("language_button", hud._mainSettingsMenu.transform, hud.ShowLanguageMenu);
		HudButton("support_button", hud._mainSettingsMenu.transform, hud.ShowSupport);
		HudButton("achievements_button", hud._mainSettingsMenu.transform, hud.ShowAchievements);
		HudButton("language_back_button", hud._languageMenu.transform, hud.HideLanguageMenu);
		foreach (string language in new[] { "en", "de" })
		{
			string chosen = language;
			HudButton("language_" + language, hud._languageMenu.transform, () => hud.ChangeLanguage(chosen), settings.Deactivate);
		}
		HudButton("settings_close_button", settings.transform, hud.HideSettings, settings.Deactivate);
		hud._settings = settings;

		GameObject bar = new GameObject("main_menu_bar", typeof(RectTransform));
		bar.transform.SetParent(hud.transform, false);
		bar.SetActive(false);
		HudButton("settings_button", bar.transform, settings.Activate, hud.ShowSettings);
		hud._mainMenu = new[] { bar };
	}

	private static QnToggle Toggle(string name, Transform parent, UnityEngine.Events.UnityAction action)
	{
		QnToggle toggle = (QnToggle)Placeholder(typeof(QnToggle), name, parent, 2, true);
		toggle.activated = true;
		toggle.OnClick.AddListener(action);
		return toggle;
	}

	// The HUD's dialogs with their buttons: the notify and question dialogs and their backdrop, the
	// exit question, the pause menu, the out-of-stuff and out-of-help panels, the instructions and
	// the pay-or-wait info, the clue and reward windows (each shown by its clips) and the zoom
	// tutorials (a tap hides them).
	private static void BuildDialogs(QnHudController hud)
	{
		hud._notifyDialog = HudPanel("notify_dialog", hud.transform, true);
		hud._notifyDialogBack = HudPanel("notify_dialog_back", hud.transform, true);
		hud._notifyDialogButton = HudPanel("notify_dialog_button", hud._notifyDialog.transform, false);
		hud._notifyDialogButtonText = HudPanel("notify_dialog_button_text", hud._notifyDialogButton.transform, false);
		hud._notifyDialogText = HudPanel("notify_dialog_text", hud._notifyDialog.transform, false);
		hud._notifyDialogLoading = HudPanel("notify_dialog_loading", hud._notifyDialog.transform, false);
		// The question dialog's answers are set by the code that asks.
		hud._questionDialog = HudPanel("question_dialog", hud.transform, true);
		hud._questionDialogText = HudPanel("question_dialog_text", hud._questionDialog.transform, false);
		hud._questionDialogYes = HudButton("question_dialog_yes", hud._questionDialog.transform);
		hud._questionDialogNo = HudButton("question_dialog_no", hud._questionDialog.transform);

		hud._areYouSureDialog = HudPanel("are_you_sure_dialog", hud.transform, true);
		HudButton("exit_yes_button", hud._areYouSureDialog.transform, hud.ExitGameDialog_Yes);
		HudButton("exit_no_button", hud._areYouSureDialog.transform, hud.ExitGameDialog_No);
		hud._hoPausedMenu = HudPanel("ho_paused_menu", hud.transform, true);
		HudButton("resume_button", hud._hoPausedMenu.transform, hud.HidePauseMenu);

		// The out-of-stuff panel: anim_02 hides it, anim_03 .. anim_06 show its part out of stars,
		// cash, energy (whose button leads to the shop's energy tab) or photos.
		hud._outOfStuff = HudPanel("out_of_stuff", hud.transform, false);
		Clips(hud._outOfStuff.gameObject, 6);
		Idle(hud._outOfStuff);
		HudButton("out_of_stars_close_button", Part(hud._outOfStuff, "out_of_stars", "anim_03"), hud.HideOutOfStars);
		HudButton("out_of_cash_close_button", Part(hud._outOfStuff, "out_of_cash", "anim_04"), hud.HideOutOfCash);
		Transform energy = Part(hud._outOfStuff, "out_of_energy", "anim_05");
		HudButton("out_of_energy_close_button", energy, hud.HideOutOfEnergy);
		HudButton("to_shop_button", energy, hud.TransitionToShop);
		HudButton("out_of_photos_close_button", Part(hud._outOfStuff, "out_of_photos", "anim_06"), hud.HideOutOfPhotos);
		// Out of hints or magnets: its image for each, and the shop's item that buys more (the
		// hints tab of ShopData.json: 5 hints first, 5 magnets second).
		hud._outOfHelp = HudPanel("out_of_help", hud.transform, false);
		hud._outOfHelpImages = new[] { new Sprite { name = "hint" }, new Sprite { name = "magnet" } };
		hud._outOfHelpMagnetItem = 1;
		Transform help = Panel(hud._outOfHelp, 2, "anim_01");
		hud._outOfHelpImage = HudPanel("out_of_help_image", help, false);
		hud._outOfHelpText = HudPanel("out_of_help_text", help, false);
		hud._outOfHelpShopItem = ShopItem("out_of_help_shop_item", help).GetComponent<QnElement>();
		// The instructions, the clue window and the reward window show under anim_01 and hide
		// under anim_02; the pay-or-wait info is switched on and off.
		hud._instructions = HudPanel("instructions", hud.transform, false);
		Transform instructions = Panel(hud._instructions, 2, "anim_01");
		HudButton("instructions_close_button", instructions, hud.HideInstructions);
		HudButton("pay_or_wait_button", instructions, hud.ShowPayOrWait);
		hud._payOrWaitInstruction = HudPanel("pay_or_wait_instruction", hud.transform, true);
		HudButton("pay_or_wait_close_button", hud._payOrWaitInstruction.transform, hud.HidePayOrWait);
		hud._hoClueWindow = HudPanel("ho_clue_window", hud.transform, false);
		Transform clue = Panel(hud._hoClueWindow, 2, "anim_01");
		hud._hoClueWindowItem = HudPanel("ho_clue_window_item", clue, false);
		hud._hoClueWindowTitle = HudPanel("ho_clue_window_title", clue, false);
		HudButton("ho_clue_window_close_button", clue, hud.HideHoClueWindow);
		hud._rewardWindow = HudPanel("reward_window", hud.transform, false);
		Transform reward = Panel(hud._rewardWindow, 2, "anim_01");
		hud._rewardWindowTitle = HudPanel("reward_window_title", reward, false);
		hud._rewardWindowRewardItem = HudPanel("reward_window_reward_item", reward, false);
		HudButton("reward_window_close_button", reward, hud.HideRewardWindow);

		hud._hoZoomInTut = HudButton("ho_zoom_in_tut", hud.transform, hud.HideZoomInTutorial);
		hud._hoZoomInTutMouse = HudButton("ho_zoom_in_tut_mouse", hud.transform, hud.HideZoomInTutorial);
		hud._hoZoomOutTut = HudButton("ho_zoom_out_tut", hud.transform, hud.HideZoomOutTutorial);
		hud._hoZoomOutTutMouse = HudButton("ho_zoom_out_tut_mouse", hud.transform, hud.HideZoomOutTutorial);
		foreach (QnElement tutorial in new[] { hud._hoZoomInTut, hud._hoZoomInTutMouse, hud._hoZoomOutTut, hud._hoZoomOutTutMouse })
		{
			tutorial.gameObject.SetActive(false);
		}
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
		// The round's HUD, which leaves with the round: the list, hint and magnet (each with its
		// "more" button), the pause button and the results (score, play again, back to the map).
		hud._ho = new[] { hud._hoDefault.gameObject, hud._hoSilouette.gameObject, hud._hoCollectionFrame.gameObject, hud._hint.gameObject,
			hud._qnMagnet.gameObject, hud._hoScoreInfo.gameObject, HudButton("pause_button", hud.transform, hud.ShowPauseMenu).gameObject };
		HudButton("hint_more_button", hud._hint.transform, () => hud.ShowOutOfHelp(0));
		HudButton("magnet_more_button", hud._qnMagnet.transform, () => hud.ShowOutOfHelp(1));

		// The location dialog shows under anim_01 and hides under anim_02; its first child is the
		// content, whose state the code reads.
		QnLocationInfo info = hud._hoSearch.gameObject.AddComponent<QnLocationInfo>();
		Transform search = Panel(hud._hoSearch, 3, "anim_01");
		Fill(info, search, 1, true);
		Inside(search, hud._hoSearchBack);
		Button("enter_location_button", search, () => hud.EnterLocation());
		HudButton("ho_search_close_button", search, hud.HideHoSearch);
		// The round's end banner shows while its clip plays; the zoom tutorial's scroll and mouse
		// pieces are off until the tutorial shows them.
		Panel(hud._sceneCompleted, 3, "anim_01");
		hud._sceneCompleted.GetComponent<ClipCurves>().once = true;
		hud._hoZoomScroll.gameObject.SetActive(false);
		hud._hoZoomMoveMouse.gameObject.SetActive(false);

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

		foreach (QnElement animated in new[] { hud._hoScoreInfo, hud._hoMiss, hud._hoScoreText })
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
