/*
 * Scene code whose OnOpen sets the gate and lock elements from whether the global objective "ch15
 * house3" is complete.
 */
using UnityEngine;

public class SceneMysterioStreetNightS3 : TSceneCode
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
		// The open gate is hidden on every open, so it can only become visible through the
		// completed-objective branch.
		Element("gate_open").Hide(0f, true);

		// Completion hides both the closed gate and the lock, then shows the open gate. Without
		// completion the closed gate and lock are left untouched.
		if (TGlobalSingleton<QnGlobals>.Instance.IsObjectiveComplete("ch15 house3"))
		{
			Element("gate_closed").Hide(0f, true);
			Element("lock").Hide(0f, true);
			Element("gate_open").Show(1f);
		}
	}

	protected override void OnUpdate()
	{
	}
}
