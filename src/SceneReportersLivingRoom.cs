/*
 * Scene code whose OnOpen can show a second eyelash clue element, depending on the inherited clue
 * item.
 */
using UnityEngine;

public class SceneReportersLivingRoom : TSceneCode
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
		// For "clue_item_photographs" the element is shown with its 2D collider turned off. Other
		// values leave it unchanged, because there is no else.
		if (_clueItem == "clue_item_photographs")
		{
			Element("clue_item_eyelash_second").Show(1f);
			Element("clue_item_eyelash_second").SetColider2DState(false);
		}
	}

	protected override void OnUpdate()
	{
	}
}
