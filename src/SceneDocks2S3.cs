/*
 * Scene code whose OnOpen sets which door element shows, based on whether the global objective
 * "ch14 docks11" is complete.
 */
using UnityEngine;

public class SceneDocks2S3 : TSceneCode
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
		// The opened door is hidden on every open before the check, so it reappears only when the
		// objective is complete.
		Element("door_opened").Hide(0f, true);

		// Completion swaps the doors: the closed one is hidden and the opened one is shown.
		if (TGlobalSingleton<QnGlobals>.Instance.IsObjectiveComplete("ch14 docks11"))
		{
			Element("door_closed").Hide(0f, true);
			Element("door_opened").Show(1f);

		}
	}


	protected override void OnUpdate()
	{
	}
}
