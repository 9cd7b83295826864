using UnityEngine;

/// <summary>
/// Every hook is an empty override, so this station saves nothing and changes nothing.
/// </summary>
public class ScenePoliceBloomfield : TSceneCode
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
