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

	// A chapter's case map ("NN_00") holds the chapter's story; other scenes hold none. A chapter
	// whose story is not shipped gets an empty one.
	private static QnGameplay CaseMapGameplay(string sceneName)
	{
		if (sceneName.Substring(0, 2) == "00" || sceneName.Substring(3, 2) != "00")
		{
			return null;
		}
		QnGameplay gameplay = Story(sceneName);
		if (gameplay != null)
		{
			return gameplay;
		}
		gameplay = ScriptableObject.CreateInstance<QnGameplay>();
		gameplay.name = "gameplay";
		gameplay.chapter = int.Parse(sceneName.Substring(0, 2));
		gameplay.objectives = ScriptableObject.CreateInstance<ObjectivesData>();
		gameplay.objectives.chapter = gameplay.chapter;
		return gameplay;
	}

	// The story of the scene's chapter (data/Resources/GameplayDataN.json, its actions, and its
	// objectives in ObjectivesDataN.json), or null where none is shipped.
	private static QnGameplay Story(string sceneName)
	{
		return Resources.Load<QnGameplay>("GameplayData" + int.Parse(sceneName.Substring(0, 2)));
	}

	// What the chapter's story sets in its scenes: a location that a LOCATION_UNLOCK action opens
	// stays locked on the map until then, and the item of a CLUE objective is a clue item in the
	// objective's location.
	private static void BuildStoryParts(Transform root, string sceneName)
	{
		QnGameplay story = Story(sceneName);
		if (story == null)
		{
			return;
		}
		foreach (QnLocation location in root.GetComponentsInChildren<QnLocation>(true))
		{
			if (story.actions.Exists(a => a.type == QnGameAction.QnGameActionType.LOCATION_UNLOCK && a.name == location.name))
			{
				location.currentState = QnEvent.EventState.DISABLED;
			}
		}
		foreach (QnHoItem item in root.GetComponentsInChildren<QnHoItem>(true))
		{
			if (story.objectives.objectives.Exists(o => o.type == Objective.ObjectiveType.CLUE && o.location == sceneName && o.item == item.name))
			{
				item.isClueItem = true;
			}
		}
	}

	// The dialogs, characters and dialog items of the chapters' bundles: chapter 1's opening (Tina
	// left, the officer right, three sentences), the chapter's items (the footprint its first
	// sentence shows) and each character with a renderer on its default and scared layers.
	private static GameObject StoryPrefab(string path)
	{
		if (path == "dialogs/ch1_opening1")
		{
			QnDialog dialog = new GameObject("ch1_opening1").AddComponent<QnDialog>();
			Fill(dialog, dialog.transform, 0, false);
			dialog.leftCharacter = 4;
			dialog.rightCharacter = 1;
			foreach (int speaker in new[] { 0, 1, 0 })
			{
				dialog.sentences.Add(new QnDialog.QnDialogSentence { character = speaker, expression = (QnCharacter.CharacterExpression)speaker });
			}
			return dialog.gameObject;
		}
		if (path == "dialog_items_01/items_01")
		{
			GameObject items = new GameObject("items_01");
			GameObject footprint = new GameObject("01_footprint", typeof(SpriteRenderer), typeof(QnElement));
			footprint.transform.SetParent(items.transform, false);
			footprint.transform.localPosition = new Vector3(50f, 0f, 0f);
			return items;
		}
		if (path.StartsWith("characters_"))
		{
			QnCharacter character = new GameObject(path.Substring(path.IndexOf('/') + 1), typeof(QnElement)).AddComponent<QnCharacter>();
			Fill(character, character.transform, 0, false);
			character.defaultLayers = new[] { new GameObject("default", typeof(SpriteRenderer)) };
			character.scaredLayers = new[] { new GameObject("scared", typeof(SpriteRenderer)) };
			character.defaultLayers[0].transform.SetParent(character.transform, false);
			character.scaredLayers[0].transform.SetParent(character.transform, false);
			return character.gameObject;
		}
		return null;
	}
}
