/*
 * Manages the draggable backdrop of a search scene. Drags scroll it within bounds taken from the
 * screen corners and the collider's size. A release that is not a drag counts as a miss: it shows
 * the HUD miss feedback unless the magnet is active and notifies the current scene script.
 * canDoMissclick turns misses off once a second touch arrives and turns them back on when no
 * touches remain.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(BoxCollider2D))]
public class QnMissclick : QnAutoDrag
{
	private Vector3 _bounds;

	private Vector3 _coords;

	private Vector3 _coordsr;

	private Vector3 _holderPosition;

	private bool canDoMissclick = true;

	protected override void OnAwake()
	{
		base.OnAwake();
		this._holderPosition = base.transform.position;
		// The world positions of the screen corners at the near plane are taken once here; bounds
		// reuse them every frame.
		this._coords = Camera.main.ScreenToWorldPoint(new Vector3(0f, 0f, Camera.main.nearClipPlane));
		this._coordsr = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main.nearClipPlane));
		this.RecalculateHolderBounds();
		this.smoothTime = 0f;
		// Misses start switched off; Update switches them on once no touch is down.
		this.canDoMissclick = false;
	}

	public override void PointerDown(PointerEventData e)
	{
		// A pointerId above 0 is a second or later finger, as in a pinch, so that gesture cannot
		// count as a miss.
		if (e != null && e.pointerId > 0)
		{
			this.canDoMissclick = false;
		}
		base.PointerDown(e);
	}

	public override void PointerUp(PointerEventData e)
	{
		this._velocity = Vector2.zero;

		if (!base.IsDragging() && this.canDoMissclick)
		{
			if (!TPlainSingleton<QnHudController>.Instance.magnetActive)
			{
				TPlainSingleton<QnHudController>.Instance.ShowHoMiss();
				base.game.CurrentSceneScript.SendMessage("OnMissclickPointerDown", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (base.IsDragging() && TPlainSingleton<QnHudController>.Instance.scrollTutorial)
		{
			TPlainSingleton<QnHudController>.Instance.scrollTutorial = false;
			TGlobalSingleton<QnGlobals>.Instance.tutorialEvent = string.Empty;
			base.game.CurrentSceneScript.SendMessage("HideZoomScrollTutorial");
		}
		base.PointerUp(e);
	}

	protected override void Update()
	{
		base.Update();
		// Bounds are recomputed every frame, so the clamp follows the collider's current extents.
		this.RecalculateHolderBounds();
		if (Input.touchCount == 0 && !this.canDoMissclick)
		{
			this.canDoMissclick = true;
		}
	}

	private void RecalculateHolderBounds()
	{
		// The limits combine the screen corners, the starting holder position and the collider's
		// half-size, and the position is clamped right after.
		this._bounds = base.Element.GetComponent<BoxCollider2D>().bounds.extents;
		float minX = this._coordsr.x - this._holderPosition.x - this._bounds.x;
		float maxX = this._coords.x + this._holderPosition.x + this._bounds.x;
		float minY = this._coordsr.y - this._holderPosition.y - this._bounds.y;
		float maxY = this._coords.y + this._holderPosition.y + this._bounds.y;
		this.SetBounds(minX, maxX, minY, maxY);
		base.transform.position = base.ClampPosition(base.transform.position);
	}
}
