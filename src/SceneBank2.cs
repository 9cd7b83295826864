using UnityEngine;

/// <summary>
/// Every hook is an empty override, so this scene writes and reads no saved state.
/// </summary>
public class SceneBank2 : TSceneCode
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
