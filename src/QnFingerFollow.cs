/*
 * Moves this object toward the pointer while a touch or the left mouse button is down and toward
 * restingPosition otherwise, only between Activate and Deactivate. Objects with a RectTransform
 * are handled as UI, with positions converted through the HUD canvas. An optional additional
 * element is shown on Activate, hidden on Deactivate and kept at this object's position.
 */
using UnityEngine;

public class QnFingerFollow : QnBehaviour 
{
	public bool rotateToDirection = true;

	public float distanceDelta = 1f;
	public Vector3 restingPosition = Vector3.zero;
	
	public QnElement additional;
	public bool restWhenNotTouching = false;

	private Vector3 _position = Vector3.zero;
	private Vector3 _temp = Vector3.zero;
	private bool _active = false;
	private bool _ui = false;

    // Use this for initialization
	void Awake () 
	{
           if (GetComponent<RectTransform>() != null)
               _ui = true;
		
	}
	
	public void Activate()
	{
		_active = true;
		
		if(additional != null) {
			if(additional._particleSystem) {
				// Cancelling the pending DeactivateAdditional that Deactivate scheduled keeps a
				// quick reactivation from being undone by the delayed call.
				CancelInvoke ("DeactivateAdditional");
				additional.Activate();
				additional._particleSystem.Play();
			} else {
				additional.FadeIn(0.3f);
			}
		}
	}

	public void Deactivate(bool hide = true)
	{
		_active = false;
		
		if(hide && (additional != null)) {
			if(additional._particleSystem) {
				additional._particleSystem.Stop();
				Invoke ("DeactivateAdditional", 0.3f);
			} else {
				additional.FadeOut(0.3f);
			}
		}		
	}

	private void DeactivateAdditional()
	{
		additional.Deactivate();
	}

	void FixedUpdate () 
	{
		if(_active) {
			if((Input.touchCount > 0) || Input.GetMouseButton(0)) {			
				if(_ui) {
					_position = QnUtil.CalculatePositionFromMouseToRectTransform(TPlainSingleton<QnHudController>.Instance._canvas, Camera.main);
				} else {
					_position = Input.mousePosition; 
				}
			} else {
				if(_ui) {
					_position = QnUtil.CalculatePositionFromTransformToRectTransform(TPlainSingleton<QnHudController>.Instance._canvas, restingPosition, Camera.main);
				} else {
					_position = restingPosition;
				}
			}

			// Each fixed step moves at most distanceDelta units; the Vector2 result sets z to 0.
			transform.position = Vector2.MoveTowards(transform.position, _position, distanceDelta);
           
			if(additional != null) {
				if(_ui) {
					_temp = QnUtil.CalculatePositionFromRectTransformToTransform(TPlainSingleton<QnHudController>.Instance._canvas, transform.position, Camera.main);
					// In UI mode additional sits one unit along z from the camera; otherwise it
					// keeps its own z.
					_temp.z = Camera.main.transform.position.z + 1;
					additional.transform.position = _temp;
				} else {
					_temp.x = transform.position.x;
					_temp.y = transform.position.y;
					_temp.z = additional.transform.position.z;
					additional.transform.position = _temp;
				}
			}
		}
	}
}
