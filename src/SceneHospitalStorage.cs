/*
 * Scene code whose OnOpen always shows the air-vent clue element and lets the inherited clue item
 * decide whether its 2D collider is on.
 */
using UnityEngine;

public class SceneHospitalStorage : TSceneCode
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
		// Both branches show the element. Only the collider state differs: it is on for
		// "clue_item_airvent" and off for every other value, so the element stays visible either
		// way.
		if (_clueItem == "clue_item_airvent")
		{
			Element("clue_item_airvent").Show(1f);
			Element("clue_item_airvent").SetColider2DState(true);
		}
		else
		{
			Element("clue_item_airvent").Show(1f);
			Element("clue_item_airvent").SetColider2DState(false);
		}
	}

	protected override void OnUpdate()
	{
	}
}
