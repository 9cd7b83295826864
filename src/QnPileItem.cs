/*
 * On pointer down, tells the current scene script that this item was found, passing itself.
 */
using UnityEngine.EventSystems;

public class QnPileItem : QnEvent {
	public override void PointerDown(PointerEventData eventData) {
		game.CurrentSceneScript.SendMessage("OnPileItemFound", this);
	}
}
