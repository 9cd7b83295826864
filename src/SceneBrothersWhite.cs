using UnityEngine;

/// <summary>
/// Every hook is an empty override, so this location saves nothing and changes nothing on open.
/// </summary>
public class SceneBrothersWhite : TSceneCode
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
