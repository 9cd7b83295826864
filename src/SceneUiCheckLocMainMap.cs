/*
 * Scene script whose serialize, deserialize, init, open and update hooks are all overridden with
 * empty bodies, adding no behaviour.
 */
using UnityEngine;

public class SceneUiCheckLocMainMap : TSceneCode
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
