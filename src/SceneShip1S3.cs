/*
 * Scene code whose OnOpen shows the open truck element only when the global objective "ch15
 * truck1" is complete.
 */
using UnityEngine;

public class SceneShip1S3 : TSceneCode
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
		// The element is hidden on every open before the objective check, so an incomplete
		// objective always leaves it hidden.
		Element("truck_open").Hide(0f, true);

		if (TGlobalSingleton<QnGlobals>.Instance.IsObjectiveComplete("ch15 truck1"))
		{
			Element("truck_open").Show(1f);
		}
	}

	protected override void OnUpdate()
	{
	}
}
