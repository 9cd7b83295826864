using UnityEngine;

/// <summary>
/// Location placeholder; the hooks are empty and nothing is stored.
/// </summary>
public class SceneYacht : TSceneCode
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
