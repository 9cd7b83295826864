// Stand-in for the Unity engine: the EventSystem's graphic raycast over UI objects (a RectTransform
// rectangle hit test, topmost last-drawn first) and RectTransformUtility's screen / canvas conversions.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public int depth { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		private void OnEnable() { current = this; }

		private void OnDisable() { if (current == this) current = null; }

		// Every active graphic whose rectangle holds the pointer, the one drawn last (on top) first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			int depth = 0;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.transform.parent != null || !go.activeInHierarchy) continue;
				foreach (Graphic g in go.GetComponentsInChildren<Graphic>())
				{
					depth++;
					if (!g.enabled || !(g.transform is RectTransform rt)) continue;
					Vector3 local = rt.InverseTransformPoint(RectTransformUtility.ScreenToCanvas(g, eventData.position));
					Rect r = rt.rect;
					if (local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax)
						raycastResults.Add(new RaycastResult { gameObject = g.gameObject, depth = depth });
				}
			}
			raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
		}
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// With no camera (an overlay canvas) a screen point is a canvas point; with one, the camera's
		// view of the screen point at the rectangle's depth.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, rect.position.z)
				: cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		internal static Vector3 ScreenToCanvas(Component c, Vector2 screen)
		{
			Canvas canvas = c.GetComponentInParent<Canvas>();
			Camera cam = canvas != null ? canvas.worldCamera : null;
			Vector3 world;
			ScreenPointToWorldPointInRectangle((RectTransform)c.transform, screen, cam, out world);
			return world;
		}
	}
}
