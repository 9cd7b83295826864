using UnityEngine;

public class SceneToBeContinuedScreen : TSceneCode
{
    /// <summary>
    /// Scene keeps no state, so there is nothing to save or restore.
    /// </summary>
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
