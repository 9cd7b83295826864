/*
 * Forwards 2D trigger enter, stay and exit events from colliders tagged AmoebaHotspot to the
 * current scene script by SendMessage, passing the other game object along; receivers are
 * optional, so a scene lacking those handlers simply ignores them.
 */
using UnityEngine;

public class BHotspot : QnBehaviour 
{
	public const string AH_TAG 			=	"AmoebaHotspot";

	public void OnTriggerEnter2D (Collider2D collision)
	{
		if(collision.CompareTag(AH_TAG))
		{
			game.CurrentSceneScript.SendMessage("OnBHotspotCollisionEnter", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnTriggerStay2D (Collider2D collision)
	{
		if(collision.CompareTag(AH_TAG))
		{
			game.CurrentSceneScript.SendMessage("OnBHotspotCollisionStay", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnTriggerExit2D (Collider2D collision)
	{
		if(collision.CompareTag(AH_TAG))
		{
			game.CurrentSceneScript.SendMessage("OnBHotspotCollisionExit", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
