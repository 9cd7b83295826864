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

public static partial class SceneBuilder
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
		BuildMiniGame(code);
		if (code is TSceneCode)
		{
			((TSceneCode)code).gameplay = CaseMapGameplay(sceneName);
			// The scene's sound effects, registered when the scene opens: none are shipped.
			new GameObject("sounds", typeof(QnAudioContainer)).transform.SetParent(root.transform, false);
			if (((TSceneCode)code).gameplay != null)
			{
				BuildLocations(root.transform, sceneName);
			}
			if (IsHoScene(sceneName))
			{
				BuildHoScene(root.transform);
			}
			BuildStoryParts(root.transform, sceneName);
		}

		foreach (QnElement element in root.GetComponentsInChildren<QnElement>(true))
		{
			// Unity records these in the scene when a component is added in the editor.
			element.Reset();
		}
		return true;
	}

	/// <summary>
	/// The content of a bundle's prefab asset by its path ("bundle/asset"), as the bundle holds it;
	/// null for one that is not built here.
	/// </summary>
	public static GameObject Prefab(string path)
	{
		return StoryPrefab(path) ?? MiniGamePrefab(path);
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

		// The OBB button is hit by a 2D raycast under the mouse, by its name: it lies in front of
		// the splash's other pieces.
		splash.obbGroup = new GameObject("obb_group");
		splash.obbGroup.transform.SetParent(root, false);
		GameObject obb = new GameObject("obb_button", typeof(BoxCollider2D));
		obb.transform.SetParent(splash.obbGroup.transform, false);
		obb.transform.localPosition = new Vector3(0f, 0f, -1f);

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
		splash.hudObject = BuildHud();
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
	// A panel whose clips anim_01 .. anim_NN show its content (returned, a child "panel") while one
	// of the given clips plays, and hide it under the others and the idle state it rests in.
	private static Transform Panel(QnElement panel, int clips, params string[] shows)
	{
		Clips(panel.gameObject, clips);
		Idle(panel);
		return Part(panel, "panel", shows);
	}

	// A part of an animated panel (a new child of that name) that its clips show as Shows says.
	private static Transform Part(QnElement animated, string name, params string[] shows)
	{
		GameObject content = new GameObject(name, typeof(RectTransform));
		content.transform.SetParent(animated.transform, false);
		Shows(animated, content, shows);
		return content.transform;
	}

	// An Animator rests in its first state until a clip is played: here an idle one.
	private static void Idle(QnElement animated)
	{
		RuntimeAnimatorController clips = animated.GetComponent<Animator>().runtimeAnimatorController;
		List<AnimationClip> states = new List<AnimationClip>(clips.animationClips);
		states.Insert(0, new AnimationClip { name = "idle", length = 1f });
		clips.animationClips = states.ToArray();
	}

	private static void Shows(QnElement animated, GameObject content, params string[] shows)
	{
		ClipCurves curves = animated.gameObject.AddComponent<ClipCurves>();
		curves.content = content;
		curves.shows = shows;
	}

	// What the prefab's clips do to a part, applied at the start of the frame after a clip is played
	// (as an Animator applies its curves on its next update, before the frame's coroutines go on):
	// the part shows while one of the given clips plays, and hides otherwise; a banner's clip
	// (once) hides it again at its end.
	private class ClipCurves : MonoBehaviour
	{
		public GameObject content;
		public string[] shows;
		public bool once;

		private void Update()
		{
			AnimatorStateInfo state = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			bool shown = Array.Exists(shows, state.IsName) && !(once && state.normalizedTime >= 1f);
			if (content.activeSelf != shown)
			{
				content.SetActive(shown);
			}
		}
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
