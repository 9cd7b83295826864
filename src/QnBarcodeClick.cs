/*
 * On pointer release, passes its element to the scene's OnBarcodeClick.
 */
using UnityEngine;

public class QnBarcodeClick : QnEvent
{
	public override void PointerUp (UnityEngine.EventSystems.PointerEventData e)
	{
		game.CurrentSceneScript.SendMessage("OnBarcodeClick", _element);
	}
}
