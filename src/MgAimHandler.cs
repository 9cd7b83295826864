/*
 * Forwards 2D trigger contacts to the current scene script. When a collider tagged CircleAim or
 * BarAim enters or leaves this object's trigger, a matching named message is sent with
 * SendMessage, which does nothing if no method of that name exists.
 */
using UnityEngine;

public class MgAimHandler : QnEvent
{

    public const string AC_TAG = "CircleAim";
    public const string AB_TAG = "BarAim";

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Unity's bool conversion treats a null or destroyed collider or scene script as false, so
        // no message is sent to an object that is gone.
        if(collision && game.CurrentSceneScript)
        {
            if (collision.CompareTag(AC_TAG))
            {
                game.CurrentSceneScript.SendMessage("OnAimEnterCircle", null, SendMessageOptions.DontRequireReceiver);
            }
            else if(collision.CompareTag(AB_TAG))
            {
                game.CurrentSceneScript.SendMessage("OnBarEnterCircle", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag(AC_TAG))
        {
        }
        else if (collision.CompareTag(AB_TAG))
        {
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision && game.CurrentSceneScript)
        {
            if (collision.CompareTag(AC_TAG))
            {
                game.CurrentSceneScript.SendMessage("OnAimExitCircle", null, SendMessageOptions.DontRequireReceiver);
            }
            else if (collision.CompareTag(AB_TAG))
            {
                game.CurrentSceneScript.SendMessage("OnBarExitCircle", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
