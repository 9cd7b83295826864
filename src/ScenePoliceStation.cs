using UnityEngine;

/// <summary>
/// Every hook is an empty override; opening the police station changes no element.
/// </summary>
public class ScenePoliceStation : TSceneCode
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
	}

	protected override void OnUpdate()
	{
	}
}
