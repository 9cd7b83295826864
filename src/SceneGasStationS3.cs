/*
 * Scene code whose only logic shows or hides the "trgovac" element on open, based on the inherited
 * clue item.
 */
using UnityEngine;

public class SceneGasStationS3 : TSceneCode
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
		// The element is shown only when the clue item equals "trgovac_gas_station". For any other
		// value it is hidden.
		if (_clueItem == "trgovac_gas_station")
		{
			Element("trgovac").Show(1f);
		}
		else
		{
			Element("trgovac").Hide(0f, true);
		}
	}

	protected override void OnUpdate()
	{
	}
}
