// The player's scene builder: the main menu's case board, the case maps' location pins and the
// hidden-object scenes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
	// A hidden-object scene is a location of a chapter: any scene of the chapter but its case map
	// ("NN_00").
	private static bool IsHoScene(string sceneName)
	{
		return sceneName.Substring(0, 2) != "00" && sceneName.Substring(3, 2) != "00";
	}

	// The props that a location's script shows, hides or animates by name.
	private static readonly Dictionary<Type, string[]> _props = new Dictionary<Type, string[]>
	{
		{ typeof(SceneBasement), new[] { "door" } },
		{ typeof(SceneBathroomS3), new[] { "siluete" } },
		{ typeof(SceneCave1S3), new[] { "agent" } },
		{ typeof(SceneDocks2S3), new[] { "door_closed", "door_opened" } },
		{ typeof(SceneDocksS3), new[] { "rick" } },
		{ typeof(SceneDoctorsOfficeS3), new[] { "smoke" } },
		{ typeof(SceneGasStationS3), new[] { "trgovac" } },
		{ typeof(SceneHospitalRoom), new[] { "broken_window" } },
		{ typeof(SceneHospitalStorage), new[] { "clue_item_airvent" } },
		{ typeof(SceneMysterioStreetNightS3), new[] { "gate_closed", "gate_open", "lock" } },
		{ typeof(SceneMysterioStreetS3), new[] { "gate_closed", "gate_open" } },
		{ typeof(SceneOperatingRoom), new[] { "journalist" } },
		{ typeof(SceneReportersLivingRoom), new[] { "clue_item_eyelash_second" } },
		{ typeof(SceneShip1S3), new[] { "truck_open" } },
	};

	// A chapter's case map holds a location pin for each hidden-object scene of the chapter, named
	// after the scene (its localization key). The chapter's locations take the round types in the
	// enum's order, one after the other: default, silhouette, collection, scrambled, default, ...
	// The pin's parts carry its name, as the scene's elements are saved by name.
	private static void BuildLocations(Transform root, string mapName)
	{
		int count = 0;
		foreach (string scene in Resources.Load<GameScenes>("GameScenes1").scenes)
		{
			if (scene.Substring(0, 3) == mapName.Substring(0, 3) && IsHoScene(scene) && SceneScript(scene) != null)
			{
				GameObject pin = new GameObject(scene + "_pin", typeof(SpriteRenderer), typeof(PolygonCollider2D));
				pin.transform.SetParent(root, false);
				QnLocation location = pin.AddComponent<QnLocation>();
				Fill(location, pin.transform, 1, false);
				location.locationName = scene;
				location.type = (QnGlobals.HoType)(count++ % 4);
				foreach (Transform part in pin.transform)
				{
					part.name = pin.name + "_" + part.name;
				}
			}
		}
	}

	// A hidden-object scene: its QnSceneInfo, the background that counts misses, the props its
	// script looks up, and the items to find (their names are localization keys) with their
	// silhouettes.
	private static void BuildHoScene(Transform root)
	{
		root.gameObject.AddComponent<QnSceneInfo>().sceneType = QnSceneInfo.SceneType.HO;
		GameObject background = new GameObject("background", typeof(SpriteRenderer), typeof(BoxCollider2D));
		background.transform.SetParent(root, false);
		background.GetComponent<BoxCollider2D>().size = new Vector2(20f, 12f);
		background.AddComponent<QnMissclick>();
		string[] props;
		if (_props.TryGetValue(root.GetComponent<TSceneCode>().GetType(), out props))
		{
			foreach (string prop in props)
			{
				Element(prop, root);
			}
		}
		string[] items = { "umbrella", "teapot", "scissors", "candle", "pocket_watch", "hammer", "glasses", "key", "book", "bottle" };
		for (int i = 0; i < items.Length; i++)
		{
			QnElement item = Element(items[i], root);
			item.transform.localPosition = new Vector3(-9f + 2f * i, (i % 3) - 1f, -1f);
			QnHoItem hoItem = item.gameObject.AddComponent<QnHoItem>();
			Fill(hoItem, item.transform, 0, false);
			hoItem.silouette = new Sprite { name = items[i] + "_silouette" };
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
}
