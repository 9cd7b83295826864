/*
 * Scene code whose OnOpen sets which gate element shows, based on whether the global objective
 * "ch12 mysterio3" is complete.
 */
using UnityEngine;

public class SceneMysterioStreetS3 : TSceneCode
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
		// The open gate is hidden first on each open, so it reappears only once the objective has
		// been completed.
		Element("gate_open").Hide(0f, true);

		// A completed objective swaps the gates: the closed one is hidden and the open one is
		// shown.
		if (TGlobalSingleton<QnGlobals>.Instance.IsObjectiveComplete("ch12 mysterio3"))
		{
			Element("gate_closed").Hide(0f, true);
			Element("gate_open").Show(1f);

		}
	}

	protected override void OnUpdate()
	{
	}
}
