using UnityEngine;

/// <summary>
/// Map placeholder; nothing is saved and nothing runs on open or update.
/// </summary>
public class SceneMarinaMap : TSceneCode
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
