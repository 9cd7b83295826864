// The player's scene builder: the dialog scene and the chapters' stories on their case maps.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public static partial class SceneBuilder
{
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

	// The dialogs, characters and dialog items of the chapters' bundles.
	private static GameObject StoryPrefab(string path)
	{
		return null;
	}
}
