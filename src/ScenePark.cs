/*
 * Scene script whose serialize, deserialize, init, open, update, OnHoItemFound and OnHoFinished
 * hooks are all overridden with empty bodies, so it adds no behaviour.
 */
using UnityEngine;

public class ScenePark : TSceneCode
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

    protected override void OnHoItemFound(QnHoItem element)
    {
        
    }

    protected override void OnHoFinished()
    {
        
    }
}
