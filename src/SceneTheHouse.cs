using UnityEngine;

/// <summary>
/// All hooks are empty, including OnHoFinished, so this location reacts to nothing specially.
/// </summary>
public class SceneTheHouse : TSceneCode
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

	protected override void OnHoFinished()
	{
	}

	protected override void OnUpdate()
    {
    }
}
