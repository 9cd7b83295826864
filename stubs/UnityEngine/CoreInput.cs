// Stand-in for the Unity engine: Input (mouse, keys, touches, fed by the host), the EventSystems
// pointer and drag handlers, 2D colliders with Physics2D point queries and trigger messages, and an
// orthographic Camera with screen / world conversion.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly bool[] _held = new bool[3], _down = new bool[3], _up = new bool[3];
		private static bool _clearDown, _clearUp;

		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// This stub always reports a mouse, whereas Unity reports whether one is really attached.
		/// </summary>
		public static bool mousePresent { get { return true; } }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetMouseButton(int button) { return _held[button]; }
		public static bool GetMouseButtonDown(int button) { return _down[button]; }
		public static bool GetMouseButtonUp(int button) { return _up[button]; }
		// No host holds a key down.
		public static bool GetKey(KeyCode key) { return false; }

		internal static void SetButton(int button, bool pressed)
		{
			if (pressed) { _held[button] = true; _down[button] = true; _clearDown = false; }
			else { _held[button] = false; _up[button] = true; _clearUp = false; }
		}

		// A press or release counts for the one frame that follows it.
		internal static void BeginFrame() { _clearDown = _down[0] || _down[1] || _down[2]; _clearUp = _up[0] || _up[1] || _up[2]; }

		internal static void EndFrame()
		{
			if (_clearDown) Array.Clear(_down, 0, 3);
			if (_clearUp) Array.Clear(_up, 0, 3);
			_clearDown = _clearUp = false;
		}

		internal static void Reset()
		{
			Array.Clear(_held, 0, 3); Array.Clear(_down, 0, 3); Array.Clear(_up, 0, 3);
			mousePosition = Vector3.zero;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		// The shape in local space, as a polygon.
		internal virtual Vector2[] LocalShape() { return new Vector2[0]; }

		internal Vector2[] WorldShape()
		{
			Vector2[] local = LocalShape();
			Vector2[] world = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++) world[i] = transform.TransformPoint(local[i] + offset);
			return world;
		}

		public Bounds bounds
		{
			get
			{
				Vector2[] w = WorldShape();
				if (w.Length == 0) return new Bounds(transform.position, Vector3.zero);
				Vector2 min = w[0], max = w[0];
				foreach (Vector2 p in w) { min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y)); max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y)); }
				return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
			}
		}

		public bool OverlapPoint(Vector2 point) { return Physics2D.Inside(WorldShape(), point); }

		internal static Vector2[] Rectangle(Vector2 size)
		{
			float x = size.x / 2f, y = size.y / 2f;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2[] LocalShape() { return Rectangle(size); }
	}

	// The capsule is taken as its bounding box.
	public sealed class CapsuleCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2[] LocalShape() { return Rectangle(size); }
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Vector2[] LocalShape()
		{
			Vector2[] p = new Vector2[24];
			// The circle is a 24-sided polygon inscribed in the radius, so a point just inside the
			// rim between two corners counts as outside, unlike Unity's true circle.
			for (int i = 0; i < p.Length; i++) p[i] = new Vector2(Mathf.Cos(i * Mathf.PI * 2f / p.Length), Mathf.Sin(i * Mathf.PI * 2f / p.Length)) * radius;
			return p;
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		internal override Vector2[] LocalShape() { return points; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector2 point { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public class Physics2D
	{
		private static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> _touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		// The game casts from a point with no direction: every enabled collider under the point is hit,
		// nearest to the camera (lowest z) first.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (Collider2D c in AllColliders())
				if (c.OverlapPoint(origin)) hits.Add(new RaycastHit2D { collider = c, point = origin });
			hits.Sort((a, b) => a.collider.transform.position.z.CompareTo(b.collider.transform.position.z));
			return hits.ToArray();
		}

		private static List<Collider2D> AllColliders()
		{
			List<Collider2D> all = new List<Collider2D>();
			foreach (GameObject go in Engine.LiveObjects())
				if (go.activeInHierarchy)
					foreach (Collider2D c in go.GetComponents<Collider2D>()) if (c.enabled) all.Add(c);
			return all;
		}

		internal static bool Inside(Vector2[] poly, Vector2 p)
		{
			bool inside = false;
			for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
				if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
					inside = !inside;
			return inside;
		}

		private static bool Crosses(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float d1 = Cross(d - c, a - c), d2 = Cross(d - c, b - c), d3 = Cross(b - a, c - a), d4 = Cross(b - a, d - a);
			return ((d1 > 0f) != (d2 > 0f)) && ((d3 > 0f) != (d4 > 0f));
		}

		private static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		internal static bool Overlap(Vector2[] a, Vector2[] b)
		{
			if (a.Length == 0 || b.Length == 0) return false;
			if (Inside(a, b[0]) || Inside(b, a[0])) return true;
			for (int i = 0; i < a.Length; i++)
				for (int j = 0; j < b.Length; j++)
					if (Crosses(a[i], a[(i + 1) % a.Length], b[j], b[(j + 1) % b.Length])) return true;
			return false;
		}

		// OnTriggerEnter2D / Stay2D / Exit2D between overlapping colliders when one of them is a trigger.
		internal static void SendTriggers()
		{
			// Trigger pairs are found from shapes alone, with no Rigidbody2D needed on either
			// object, whereas Unity sends trigger messages only when at least one of the two
			// colliders has a Rigidbody2D.
			List<Collider2D> all = AllColliders();
			HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Count; i++)
			{
				if (!all[i].isTrigger) continue;
				Vector2[] shape = all[i].WorldShape();
				for (int j = 0; j < all.Count; j++)
				{
					Collider2D a = all[Math.Min(i, j)], b = all[Math.Max(i, j)];
					if (i == j || (all[j].isTrigger && j < i) || a.gameObject == b.gameObject) continue;
					if (Overlap(shape, all[j].WorldShape())) now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			}
			foreach (KeyValuePair<Collider2D, Collider2D> pair in now) Notify(pair, _touching.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (KeyValuePair<Collider2D, Collider2D> pair in new List<KeyValuePair<Collider2D, Collider2D>>(_touching))
				if (!now.Contains(pair) && pair.Key && pair.Value) Notify(pair, "OnTriggerExit2D");
			_touching.Clear();
			_touching.UnionWith(now);
		}

		private static void Notify(KeyValuePair<Collider2D, Collider2D> pair, string message)
		{
			if (pair.Key) pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			if (pair.Value) pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset() { _touching.Clear(); }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float nearClipPlane { get; set; } = 0.3f;
		public int eventMask { get; set; } = -1;
		/// <summary>
		/// The setter ignores the value, so aspect always follows the screen size, unlike Unity,
		/// where setting aspect overrides it until ResetAspect.
		/// </summary>
		public float aspect { get { return (float)pixelWidth / pixelHeight; } set { } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> all = new List<Camera>();
				foreach (GameObject go in Engine.LiveObjects())
					if (go.activeInHierarchy) foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) all.Add(c);
				return all.ToArray();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The mapping is always orthographic and ignores the camera's rotation and the
			// orthographic flag, unlike Unity, which uses a perspective projection when
			// orthographic is false and turns the point by the camera's rotation. Example on a
			// 1920x1080 screen with size 5 at the origin: x 1920 gives 0.5 * 2 * 5 * 1.777… ≈
			// 8.89.
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / pixelHeight - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth, ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
		}

		/// <summary>
		/// The ray always points along world +z from the near plane, whatever way the camera faces,
		/// unlike Unity, whose ray follows the camera's rotation.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public PointerEventData() { }
		/// <summary>
		/// The event system argument is dropped, unlike Unity, which keeps it on the event data.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) { }
		public int pointerId { get; set; } = -1;
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public GameObject pointerEnter { get; set; }
		public bool dragging { get; set; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown((PointerEventData)e); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp((PointerEventData)e); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick((PointerEventData)e); } }
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, e) => h.OnPointerEnter((PointerEventData)e); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, e) => h.OnPointerExit((PointerEventData)e); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, e) => h.OnBeginDrag((PointerEventData)e); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, e) => h.OnDrag((PointerEventData)e); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, e) => h.OnEndDrag((PointerEventData)e); } }

		// Sends the event to every enabled handler on the object; true when one took it.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (!target) return false;
			bool handled = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
				try { functor(handler, eventData); }
				catch (Exception e) { Debug.LogException(e); }
				handled = true;
			}
			return handled;
		}

		// The first object from target up through its parents that handles the event.
		public static GameObject ExecuteHierarchy<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			for (Transform t = target ? target.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, functor)) return t.gameObject;
			return null;
		}

		public static GameObject GetEventHandler<T>(GameObject target) where T : IEventSystemHandler
		{
			for (Transform t = target ? target.transform : null; t != null; t = t.parent)
				foreach (Component c in t.gameObject.GetComponents<Component>())
					if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}
	}
}
