/*
 * Scene code whose OnOpen shows or hides the "rick" element depending on the inherited clue item.
 */
using UnityEngine;

public class SceneDocksS3 : TSceneCode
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
		// The element is shown only for "clue_item_rick". Any other value, including a null clue
		// item, takes the hide branch.
		if (_clueItem == "clue_item_rick")
		{
			Element("rick").Show(1f);
		}
		else
		{
			Element("rick").Hide(0f, true);
		}
	}

	protected override void OnUpdate()
	{
	}
}
