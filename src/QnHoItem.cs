/*
 * Treats a hidden-object item as found when a pointer is pressed and released on it without
 * dragging, or when a collider tagged "Magnet" enters its trigger. The pointer handlers share
 * _doFire. PointerDown sets it, a drag of more than 3 units in either axis clears it, and
 * PointerUp fires only while it is still set. Firing counts the find globally, completes the event
 * and sends "HoItemFound" to the current scene script.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class QnHoItem : QnEvent
{
    public bool isClueItem = false;
    public QnElement[] additional;
    public Sprite silouette;
    public enum HoItemState { VISIBLE, ACTIVE, FOUND, DISABLED };
    public HoItemState state = HoItemState.VISIBLE;
    bool _doFire = true;
    Vector2 _positionMoved = Vector2.zero;

    protected override void OnAwake ()
    {
        // If the collider exists: toggle it to a Trigger
        if (GetComponent<Collider2D>())
            GetComponent<Collider2D>().isTrigger = true;
    }

    public void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag ("Magnet"))
            PointerUp (null);  
    }
    
	public override void PointerDown(PointerEventData e)
	{
		_doFire = true;
	}
	
	public override void PointerUp(PointerEventData e)
	{
		// The magnet path also passes through this check, so a magnet doesn't fire after a
		// cancelled drag until the next PointerDown.
		if (_doFire)
		{	
			QnGlobals.Instance.UpdateHiddenObjectsFound();
			OnClicked(_element);
		}
	}
    
    ////////////////////
    // Missclick prevention
	public override void PointerDragBegin(PointerEventData e)
	{
		_positionMoved = Vector2.zero;
	}
	
	public override void PointerDrag(PointerEventData e)
	{
		_positionMoved += e.delta;

		// The limit is exclusive on both axes. For example, deltas of (2,0) and then (2,0) sum to
		// x = 4 and cancel the tap, while a total of exactly 3 still allows it.
		if (_positionMoved.x > 3.0f || _positionMoved.x < -3.0f || _positionMoved.y < -3.0f || _positionMoved.y > 3.0f)
		{
            _doFire = false;
            
			// FindObjectsOfTypeAll also returns inactive QnMissclick objects.
			QnMissclick[] results = Resources.FindObjectsOfTypeAll<QnMissclick>();
            for (int i = 0; i < results.Length; ++i)
            {
				ExecuteEvents.Execute<IEndDragHandler>(gameObject, e, ExecuteEvents.endDragHandler);
                results[i].OnPointerDown(e);
				results[i]._verticalStartOffsetValue = 0.02f;
				results[i]._horizontalStartOffsetValue = 0.02f;
				// The drag target is reassigned on each pass, so when there are several
				// QnMissclick objects the last one receives the rest of the drag.
				e.pointerDrag = results[i].gameObject;
                ExecuteEvents.Execute<IBeginDragHandler>(results[i].gameObject, e, ExecuteEvents.beginDragHandler);
            }
		}
	}

    private void OnClicked(QnElement element) 
    {
        Complete ();
        // DontRequireReceiver means no error is raised when the scene script has no HoItemFound
        // handler.
        game.CurrentSceneScript.SendMessage("HoItemFound", element.GetComponent<QnHoItem>(), SendMessageOptions.DontRequireReceiver);
    }

    void OnDestroy()
    {
        silouette = null;
    }
}
