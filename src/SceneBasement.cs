/*
 * Picks the basement door's animation on open from _clueItem and plays the metal door sound in one
 * case; every other hook is empty.
 */
using UnityEngine;

public class SceneBasement : TSceneCode
{
    public AudioSource metalDoor;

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
        // An empty _clueItem shows door_closed; any other value plays mickey_running and starts
        // metalDoor, which must be assigned.
        if (_clueItem == string.Empty)
        {
            Element("door").AnimateFx("door_closed", 1f, float.NegativeInfinity, 0f);
        }
        else
        {
            Element("door").AnimateFx("mickey_running", 1f, float.NegativeInfinity, 0f);
            metalDoor.Play();
        }
    }

    protected override void OnUpdate()
    {

    }

    protected override void OnHoFinished()
    {
      
    }
}
