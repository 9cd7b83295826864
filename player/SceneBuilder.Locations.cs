// The player's scene builder: the main menu's case board, the case maps' location pins and the
// hidden-object scenes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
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
}
