/*
 * Scene code whose OnOpen sets whether the "journalist" element is visible, using the inherited
 * clue item.
 */
using UnityEngine;

public class SceneOperatingRoom : TSceneCode
{
	protected override void OnSerialize(int version, QnBinaryWriter writer)
	{
	}

	protected override void OnDeserialize(int version, QnBinaryReader reader)
	{
	}

	protected override void OnInit()
	{
	}

	protected override void OnOpen()
	{
		// The element is hidden first on every open, so only the "clue_item_cd" branch below can
		// make it show.
		Element("journalist").Hide(0f, true);

		if (_clueItem == "clue_item_cd")
		{
			Element("journalist").Show(1f);
		}
	}

	protected override void OnUpdate()
	{
	}
}
