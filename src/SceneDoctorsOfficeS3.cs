/*
 * Scene code whose OnOpen toggles the "smoke" element from the inherited clue item. All other
 * overrides are empty.
 */
using UnityEngine;

public class SceneDoctorsOfficeS3 : TSceneCode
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
		// Smoke is shown only for "clue_item_corpse". Every other value, null included, hides it.
		if (_clueItem == "clue_item_corpse")
		{
			Element("smoke").Show(1f);
		}
		else
		{
			Element("smoke").Hide(0f, true);
		}
	}

	protected override void OnUpdate()
	{
	}
}
