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
		Fill(code, root.transform, 2, false);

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

		// The HUD is switched on once QnHud has taken it.
		GameObject hud = new GameObject("hud");
		hud.SetActive(false);
		Fill(hud.AddComponent<QnHudController>(), hud.transform, 2, true);
		splash.hudObject = hud;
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
			name = SnakeCase(field);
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

	/// <summary>
	/// "_loadingBar" gives "loading_bar".
	/// </summary>
	public static string SnakeCase(string field)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		foreach (char ch in field.TrimStart('_'))
		{
			if (char.IsUpper(ch) && sb.Length > 0 && sb[sb.Length - 1] != '_')
			{
				sb.Append('_');
			}
			sb.Append(char.ToLowerInvariant(ch));
		}
		return sb.ToString();
	}
}
