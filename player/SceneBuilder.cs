// The player's scene builder: engine scenes are not shipped, so each scene the game loads is built
// here in its plainest working form: the root object named after the scene with the scene's script
// (the game's naming rule, 01_00_castle_map -> SceneCastleMap), a main camera, an event system, and
// blank placeholder objects for the references the scripts' serialized fields need, named after the
// field. Fields are set up as Unity's scene loading leaves them: strings empty, arrays and lists
// empty, serializable classes created.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public static class SceneBuilder
{
	private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Objects whose names the game's code expects, by the field that points to them.
	private static readonly Dictionary<string, string> _names = new Dictionary<string, string>
	{
		{ "btnPlay", "play_button" },
		{ "btnFacebook", "button_facebook" },
		{ "hudObject", "hud" },
		{ "_qnMagnet", "magnet_button" },
	};

	// The concrete component placed where a field names an abstract type.
	private static readonly Dictionary<Type, Type> _concrete = new Dictionary<Type, Type>
	{
		{ typeof(Collider2D), typeof(BoxCollider2D) },
		{ typeof(Graphic), typeof(Image) },
		{ typeof(MaskableGraphic), typeof(Image) },
		{ typeof(QnEvent), typeof(QnDefaultEvent) },
	};

	public static bool Build(string sceneName)
	{
		Type script = SceneScript(sceneName);
		if (script == null)
		{
			return false;
		}

		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		new GameObject("EventSystem", typeof(EventSystem));

		GameObject root = new GameObject(sceneName);
		root.AddComponent<QnElement>();
		Component code = root.AddComponent(script);
		if (code is SceneSplashScreen)
		{
			BuildSplash((SceneSplashScreen)code);
		}
		else if (code is SceneMainMenu)
		{
			BuildMainMenu((SceneMainMenu)code);
		}
		else if (code is SceneDialog)
		{
			BuildDialog((SceneDialog)code);
		}
		Fill(code, root.transform, 2, false);
		if (code is TSceneCode)
		{
			((TSceneCode)code).gameplay = CaseMapGameplay(sceneName);
			// The scene's sound effects, registered when the scene opens: none are shipped.
			new GameObject("sounds", typeof(QnAudioContainer)).transform.SetParent(root.transform, false);
			if (((TSceneCode)code).gameplay != null)
			{
				BuildLocations(root.transform, sceneName);
			}
			if (IsHoScene(script))
			{
				BuildHoScene(root.transform);
			}
		}

		foreach (QnElement element in root.GetComponentsInChildren<QnElement>(true))
		{
			// Unity records these in the scene when a component is added in the editor.
			element.Reset();
		}
		return true;
	}

	/// <summary>
	/// The scene script by the game's naming rule: "Scene" and the PascalCase name without the
	/// "NN_NN_" prefix.
	/// </summary>
	public static Type SceneScript(string sceneName)
	{
		if (sceneName.Length < 7)
		{
			return null;
		}
		return typeof(QnGame).Assembly.GetType("Scene" + QnUtil.ConvertUpperCase(sceneName.Substring(6)));
	}

	private static void BuildSplash(SceneSplashScreen splash)
	{
		Transform root = splash.transform;

		// The loading bar's shader crops it with _FillX.
		QnElement bar = Element("loading_bar", root);
		bar.gameObject.AddComponent<SpriteRenderer>().sharedMaterial.SetFloat("_FillX", 0f);
		splash.loading_bar = bar;

		// The OBB button is hit by a 2D raycast under the mouse, by its name.
		splash.obbGroup = new GameObject("obb_group");
		splash.obbGroup.transform.SetParent(root, false);
		GameObject obb = new GameObject("obb_button", typeof(BoxCollider2D));
		obb.transform.SetParent(splash.obbGroup.transform, false);

		splash.menuGroup = new GameObject("menu_group");
		splash.menuGroup.transform.SetParent(root, false);
		splash.menuGroup.SetActive(false);
		// The buttons stay hidden until the start-up fades them in.
		splash.btnPlay = Element("play_button", splash.menuGroup.transform);
		splash.btnPlay.gameObject.AddComponent<QnDefaultEvent>();
		splash.btnPlay.hideOnStart = true;
		splash.btnFacebook = Element("button_facebook", splash.menuGroup.transform);
		splash.btnFacebook.gameObject.AddComponent<QnDefaultEvent>();
		splash.btnFacebook.hideOnStart = true;

		// The HUD is switched on once QnHud has taken it. A splash loaded again (the language
		// change restarts from it) gets the HUD that QnHud keeps, not a second one.
		QnHud kept = UnityEngine.Object.FindObjectOfType<QnHud>();
		if (kept != null && kept.Hud != null)
		{
			splash.hudObject = kept.Hud;
			return;
		}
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
		splash.hudObject = hud;
	}

	// The HUD's shop: its catalogue (data/Resources/ShopData.json), a tab for each of the
	// catalogue's tabs, item slots in the first child of the scroll area, and the starter pack item
	// that the store's "starter" product grants.
	private static QnShop BuildShop(Transform hud)
	{
		QnShop shop = (QnShop)Placeholder(typeof(QnShop), "shop", hud, 0, true);
		shop.shopData = Resources.Load<ShopData>("ShopData");
		shop._tabsHolder = new GameObject("tabs_holder", typeof(RectTransform));
		shop._tabsHolder.transform.SetParent(shop.transform, false);
		shop._shopTabs = new QnElement[shop.shopData.tabs.Count];
		for (int i = 0; i < shop._shopTabs.Length; i++)
		{
			QnShopTab tab = (QnShopTab)Placeholder(typeof(QnShopTab), "shop_tab_" + (i + 1).ToString("D2"), shop._tabsHolder.transform, 2, true);
			tab.tabId = i;
			shop._shopTabs[i] = tab.GetComponent<QnElement>();
		}
		shop._itemsHolderHolder = (ScrollRect)Placeholder(typeof(ScrollRect), "items_holder_holder", shop.transform, 0, true);
		GameObject row = new GameObject("items_holder", typeof(RectTransform));
		row.transform.SetParent(shop._itemsHolderHolder.transform, false);
		shop._shopItems = new QnElement[6];
		for (int i = 0; i < shop._shopItems.Length; i++)
		{
			shop._shopItems[i] = ShopItem("shop_item_" + (i + 1).ToString("D2"), row.transform).GetComponent<QnElement>();
		}
		QnShopItem starter = ShopItem("special_offer", row.transform);
		starter.type = QnDailyReward.RewardType.STARTER_PACK;
		starter._productId = "starter";
		shop._specialOffer = starter.GetComponent<QnElement>();
		Fill(shop, shop.transform, 1, true);
		return shop;
	}

	// A shop item whose buy button buys it, as the prefab wires it.
	private static QnShopItem ShopItem(string name, Transform parent)
	{
		QnShopItem item = (QnShopItem)Placeholder(typeof(QnShopItem), name, parent, 2, true);
		item.gameObject.AddComponent<QnElement>();
		OnClick(item.buyBtn.AddComponent<QnDefaultEvent>(), item.Buy);
		return item;
	}

	// The HUD's rewards: the reward popup (QnReward) with an icon for each reward type, the daily
	// reward panel (QnDailyReward) with its data (data/Resources/DailyRewardData.json), the seven
	// day holders and three packs, the clips of the out-of-stuff panel and the spend icons.
	private static void BuildRewards(QnHudController hud)
	{
		QnReward reward = hud._rewardAnimation.gameObject.AddComponent<QnReward>();
		reward._rewards = Icons(typeof(QnDailyReward.RewardType));
		Fill(reward, reward.transform, 1, true);

		QnDailyReward daily = hud._dailyReward.gameObject.AddComponent<QnDailyReward>();
		daily._data = Resources.Load<DailyRewardData>("DailyRewardData");
		daily._icons = Icons(typeof(QnDailyReward.RewardType));
		daily._holders = Elements(typeof(QnDailyBonusHolder), "holder", 7, daily.transform);
		daily._packs = Elements(typeof(QnElement), "pack", 3, daily.transform);
		daily._packRewards = Elements(typeof(QnElement), "pack_reward", 3, daily.transform);
		daily._packRewardsText = Elements(typeof(QnElement), "pack_reward_text", 3, daily.transform);
		daily._packRewardsPuff = Elements(typeof(QnElement), "pack_reward_puff", 3, daily.transform);
		daily._confetti = Elements(typeof(QnElement), "confetti", 3, daily.transform);
		Fill(daily, daily.transform, 1, true);

		// The out-of-stuff panel's clips: anim_02 hides it, anim_03 .. anim_06 show it out of stars,
		// cash, energy or photos.
		Clips(hud._outOfStuff.gameObject, 6);
		hud._spendTypeImages = Icons(typeof(QnHudController.SpendType));

		// The free gift button opens the shop's energy tab, as the prefab wires it.
		OnClick(hud._freeGiftButton.GetComponent<QnEvent>(), hud.GetFreeGift);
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

	// A blank icon for each value of the enum, in its order.
	private static Sprite[] Icons(Type values)
	{
		string[] types = Enum.GetNames(values);
		Sprite[] icons = new Sprite[types.Length];
		for (int i = 0; i < icons.Length; i++)
		{
			icons[i] = new Sprite { name = types[i].ToLowerInvariant() };
		}
		return icons;
	}

	private static QnElement[] Elements(Type type, string name, int count, Transform parent)
	{
		QnElement[] elements = new QnElement[count];
		for (int i = 0; i < count; i++)
		{
			Component c = (Component)Placeholder(type, name + "_" + (i + 1).ToString("D2"), parent, 2, true);
			elements[i] = c as QnElement;
			if (elements[i] == null)
			{
				elements[i] = c.gameObject.AddComponent<QnElement>();
			}
		}
		return elements;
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

	private static void Button(string name, Transform parent, UnityEngine.Events.UnityAction action)
	{
		OnClick(Element(name, parent).gameObject.AddComponent<QnDefaultEvent>(), action);
	}

	// Wires the event's click to the action, as a prefab's inspector does.
	private static void OnClick(QnEvent pressable, UnityEngine.Events.UnityAction action)
	{
		if (pressable.OnClick == null)
		{
			pressable.OnClick = new UnityEngine.Events.UnityEvent();
		}
		pressable.OnClick.AddListener(action);
	}

	// An Animator with the clips anim_01 .. anim_NN, one second each.
	private static void Clips(GameObject target, int count)
	{
		RuntimeAnimatorController clips = new RuntimeAnimatorController();
		clips.animationClips = new AnimationClip[count];
		for (int i = 0; i < count; i++)
		{
			clips.animationClips[i] = new AnimationClip { name = "anim_" + (i + 1).ToString("D2"), length = 1f };
		}
		target.AddComponent<Animator>().runtimeAnimatorController = clips;
	}

	// A hidden-object scene is one whose script has the round's end hook.
	private static bool IsHoScene(Type script)
	{
		return script.GetMethod("OnHoFinished", Fields) != null;
	}

	// A chapter's case map holds a location pin for each hidden-object scene of the chapter, named
	// after the scene (its localization key).
	private static void BuildLocations(Transform root, string mapName)
	{
		foreach (string scene in Resources.Load<GameScenes>("GameScenes1").scenes)
		{
			Type script = SceneScript(scene);
			if (scene.Substring(0, 3) == mapName.Substring(0, 3) && script != null && IsHoScene(script))
			{
				GameObject pin = new GameObject(scene + "_pin", typeof(SpriteRenderer), typeof(PolygonCollider2D));
				pin.transform.SetParent(root, false);
				QnLocation location = pin.AddComponent<QnLocation>();
				Fill(location, pin.transform, 1, false);
				location.locationName = scene;
			}
		}
	}

	// A hidden-object scene: its QnSceneInfo, the background that counts misses, and the items to
	// find (their names are localization keys).
	private static void BuildHoScene(Transform root)
	{
		root.gameObject.AddComponent<QnSceneInfo>().sceneType = QnSceneInfo.SceneType.HO;
		GameObject background = new GameObject("background", typeof(SpriteRenderer), typeof(BoxCollider2D));
		background.transform.SetParent(root, false);
		background.GetComponent<BoxCollider2D>().size = new Vector2(20f, 12f);
		background.AddComponent<QnMissclick>();
		string[] items = { "umbrella", "teapot", "scissors", "candle", "pocket_watch", "hammer", "glasses", "key", "book", "bottle" };
		for (int i = 0; i < items.Length; i++)
		{
			QnElement item = Element(items[i], root);
			item.transform.localPosition = new Vector3(-9f + 2f * i, (i % 3) - 1f, -1f);
			Fill(item.gameObject.AddComponent<QnHoItem>(), item.transform, 0, false);
		}
	}

	// The case board: a case for each chapter on the draggable holder, locked until the game opens
	// it, and the hatching over the map's areas.
	private static void BuildMainMenu(SceneMainMenu menu)
	{
		menu.holder = (QnAutoDrag)Placeholder(typeof(QnAutoDrag), "holder", menu.transform, 1, false);
		for (int i = 1; i <= 20; i++)
		{
			QnCase board = (QnCase)Placeholder(typeof(QnCase), "case_" + i.ToString("D2"), menu.holder.transform, 2, false);
			board.currentState = QnEvent.EventState.DISABLED;
		}
		for (int i = 1; i <= 5; i++)
		{
			Element("hatching_" + i.ToString("D2"), menu.transform);
		}
		// The case's popup stays hidden until a case is tapped; its Go button is wired to GoToCase.
		menu.popup = Element("popup", menu.transform);
		Button("go_button", menu.popup.transform, menu.GoToCase);
		menu.popup.Hide(0f, true);
	}

	// The dialog scene: the sentence text in its box (whose width wraps the lines), a text colour for
	// each character id, the holders the sentence events put the chapter's items on, the frame behind
	// a shown item, and the tap area that advances the dialog.
	private static void BuildDialog(SceneDialog dialog)
	{
		GameObject text = new GameObject("dialog_text", typeof(RectTransform), typeof(TextMeshPro));
		text.transform.SetParent(dialog.transform, false);
		dialog.dialogText = text.AddComponent<QnElement>();
		dialog.colors = new Color[47];
		for (int i = 0; i < dialog.colors.Length; i++)
		{
			dialog.colors[i] = Color.white;
		}
		Element("items_holder", dialog.transform);
		Element("items_place_holder", dialog.transform);
		Element("bg_holder_frame", dialog.transform).hideOnStart = true;
		Element("dialog_next_click", dialog.transform).gameObject.AddComponent<QnDefaultEvent>();
	}

	// A chapter's case map ("NN_00") holds the chapter's story; other scenes hold none. The chapters'
	// actions and objectives are not shipped, so the story here is empty.
	private static QnGameplay CaseMapGameplay(string sceneName)
	{
		if (sceneName.Substring(0, 2) == "00" || sceneName.Substring(3, 2) != "00")
		{
			return null;
		}
		QnGameplay gameplay = ScriptableObject.CreateInstance<QnGameplay>();
		gameplay.name = "gameplay";
		gameplay.chapter = int.Parse(sceneName.Substring(0, 2));
		gameplay.objectives = ScriptableObject.CreateInstance<ObjectivesData>();
		gameplay.objectives.chapter = gameplay.chapter;
		return gameplay;
	}

	private static QnElement Element(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D));
		go.transform.SetParent(parent, false);
		return go.AddComponent<QnElement>();
	}

	/// <summary>
	/// Sets up the serialized fields of a component as a scene would hold them, with placeholder
	/// objects under parent for unset references, down to depth levels of placeholders. A game
	/// script's placeholder carries blank graphics and text: UI ones under the HUD, sprite ones in
	/// the scene.
	/// </summary>
	public static void Fill(Component component, Transform parent, int depth, bool ui)
	{
		for (Type t = component.GetType(); t != null && t.Assembly == typeof(QnGame).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(Fields))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
				{
					continue;
				}
				object value = f.GetValue(component);
				Type type = f.FieldType;
				if (type == typeof(string))
				{
					if (value == null) f.SetValue(component, string.Empty);
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					if ((value as UnityEngine.Object) == null && depth > 0 && f.GetCustomAttribute<HideInInspector>() == null)
					{
						f.SetValue(component, Placeholder(type, f.Name, parent, depth, ui));
					}
				}
				else if (value == null)
				{
					f.SetValue(component, Empty(type));
				}
			}
		}
	}

	private static object Empty(Type type)
	{
		if (type.IsArray)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			return Activator.CreateInstance(type);
		}
		if (type.IsClass && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.IsSerializable && !type.IsGenericType
			&& type.GetConstructor(Type.EmptyTypes) != null)
		{
			return Activator.CreateInstance(type);
		}
		return null;
	}

	private static UnityEngine.Object Placeholder(Type type, string field, Transform parent, int depth, bool ui)
	{
		string name;
		if (!_names.TryGetValue(field, out name))
		{
			name = QnUtil.ConvertLowerCase(field.TrimStart('_'));
		}
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.transform.SetParent(parent, false);
			if (type == typeof(GameObject))
			{
				return go;
			}
			if (type == typeof(Transform))
			{
				return go.transform;
			}
			Type concrete;
			if (!_concrete.TryGetValue(type, out concrete))
			{
				concrete = type;
			}
			if (concrete.IsAbstract)
			{
				return null;
			}
			if (typeof(QnBehaviour).IsAssignableFrom(concrete))
			{
				go.AddComponent(ui ? typeof(Image) : typeof(SpriteRenderer));
				go.AddComponent(ui ? typeof(TextMeshProUGUI) : typeof(TextMeshPro));
				go.AddComponent<BoxCollider2D>();
			}
			Component c = go.AddComponent(concrete);
			if (concrete == typeof(QnElement) && (name.Contains("button") || name.Contains("btn")))
			{
				// A button element takes pointer events.
				go.AddComponent<QnDefaultEvent>();
			}
			Fill(c, go.transform, depth - 1, ui);
			return c;
		}
		if (typeof(ScriptableObject).IsAssignableFrom(type))
		{
			ScriptableObject data = ScriptableObject.CreateInstance(type);
			data.name = name;
			return data;
		}
		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
		asset.name = name;
		return asset;
	}
}
