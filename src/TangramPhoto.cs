/*
 * Passes 2D trigger contacts to the current scene script by SendMessage, but only for colliders
 * whose tag matches this object's parent.
 */
using UnityEngine;

// This script is attached to a small piece of sprite in SceneMgTangram
public class TangramPhoto : QnBehaviour
{
    private string attachTag = string.Empty;

    private void Start()
    {
        // Tag is p plus the last two characters of the parent's name: a parent named photo_03
        // gives p03. Parent names shorter than two characters make Substring throw.
        attachTag = "p" + transform.parent.name.Substring(transform.parent.name.Length - 2, 2);
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag(attachTag))
        {
            // DontRequireReceiver lets scenes without OnPhotoTrigger2DEnter ignore the message
            // without an error.
            game.CurrentSceneScript.SendMessage("OnPhotoTrigger2DEnter", collision, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag(attachTag))
        {
            game.CurrentSceneScript.SendMessage("OnPhotoTrigger2DExit", collision, SendMessageOptions.DontRequireReceiver);
        }
    }
}
