/*
 * Scene code whose only logic is in OnOpen, which reveals the agent element for one clue value.
 */
using UnityEngine;

public class SceneCave1S3 : TSceneCode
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
		// When the inherited clue item is anything else, OnOpen leaves the agent element as it is,
		// because this branch has no else.
		if(_clueItem == "clue_item_agent")
		{
			Element("agent").Show(1f);
		}
	}

	protected override void OnUpdate()
	{
	}
}
