// Stand-in for the Unity engine: the host's side of the headless engine, for the player and the tests
// only (the game never calls it): paths, seed, the scene builder, frames and game time, pointer input
// delivered to objects, application pause and quit, and the log.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static PointerEventData _pointer;

		// Builds the objects of a scene by name; false when the host has no such scene.
		public static Func<string, bool> SceneBuilder;
		// Builds the content of a prefab asset by path ("bundle/asset" or a Resources path); may be null.
		public static Func<string, GameObject> PrefabBuilder;
		public static readonly List<string> LogLines = new List<string>();
		public static bool Echo = true;
		public static bool QuitRequested;

		public static void SetPaths(string dataPath, string persistentDataPath)
		{
			Application.dataPath = dataPath.Replace('\\', '/');
			Application.persistentDataPath = persistentDataPath.Replace('\\', '/');
		}

		public static void SetSeed(int seed) { Random.InitState(seed); }

		public static void SetInternetReachability(NetworkReachability reachability) { Application.internetReachability = reachability; }

		// Clears the whole engine world: objects, scenes, time, input, loaded resources and bundles.
		public static void Reset()
		{
			Engine.Reset();
			SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			Physics2D.Reset();
			Resources.Reset();
			AssetBundle.Reset();
			Caching._cache.Clear();
			LogLines.Clear();
			QuitRequested = false;
			_pointer = null;
			Application.internetReachability = NetworkReachability.NotReachable;
			Application.targetFrameRate = -1;
		}

		// Loads the first scene at once, as the player does on start.
		public static void StartScene(string sceneName) { SceneManager.Load(sceneName); }

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) Engine.Frame();
		}

		// Runs frames until the given seconds of unscaled game time have passed.
		public static void RunSeconds(float seconds)
		{
			float end = Time.unscaledTime + seconds;
			while (Time.unscaledTime < end - 1e-4f && !QuitRequested) Engine.Frame();
		}

		internal static GameObject BuildPrefab(string path, bool blankIfUnknown)
		{
			bool creating = Engine.CreatingAssets;
			Engine.CreatingAssets = true;
			try
			{
				GameObject prefab = PrefabBuilder != null ? PrefabBuilder(path) : null;
				return prefab ?? (blankIfUnknown ? new GameObject(System.IO.Path.GetFileName(path)) : null);
			}
			finally
			{
				Engine.CreatingAssets = creating;
			}
		}

		private static Vector3 ScreenPointOf(GameObject target)
		{
			Camera cam = Camera.main;
			return cam != null ? cam.WorldToScreenPoint(target.transform.position) : Vector3.zero;
		}

		// Presses the mouse over the object: the EventSystem's pointer-down goes to it (or the first parent
		// that handles it), then one frame runs.
		public static void Press(GameObject target)
		{
			Input.mousePosition = ScreenPointOf(target);
			Input.SetButton(0, true);
			_pointer = new PointerEventData { position = Input.mousePosition, pressPosition = Input.mousePosition };
			_pointer.pointerEnter = target;
			ExecuteEvents.ExecuteHierarchy(target, _pointer, ExecuteEvents.pointerEnterHandler);
			_pointer.pointerPress = ExecuteEvents.ExecuteHierarchy(target, _pointer, ExecuteEvents.pointerDownHandler)
				?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
			RunFrames(1);
		}

		// Releases the mouse over the object: pointer-up goes to the pressed object, a click follows when
		// the release is over the object that was pressed, then one frame runs.
		public static void Release(GameObject target)
		{
			Input.mousePosition = ScreenPointOf(target);
			Input.SetButton(0, false);
			PointerEventData data = _pointer ?? new PointerEventData();
			data.position = Input.mousePosition;
			GameObject pressed = data.pointerPress;
			if (pressed) ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
			if (!data.dragging && pressed && ExecuteEvents.GetEventHandler<IPointerClickHandler>(target) == pressed)
				ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);
			if (data.pointerDrag && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
			if (data.pointerEnter) ExecuteEvents.ExecuteHierarchy(data.pointerEnter, data, ExecuteEvents.pointerExitHandler);
			_pointer = null;
			RunFrames(1);
		}

		public static void Click(GameObject target)
		{
			Press(target);
			Release(target);
		}

		// Presses the object, drags the pointer to a world point in the given steps (a frame each), releases.
		public static void Drag(GameObject target, Vector3 toWorld, int steps)
		{
			Press(target);
			Camera cam = Camera.main;
			Vector3 from = Input.mousePosition;
			Vector3 to = cam != null ? cam.WorldToScreenPoint(toWorld) : from;
			_pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target) ?? ExecuteEvents.GetEventHandler<IBeginDragHandler>(target);
			_pointer.dragging = true;
			if (_pointer.pointerDrag) ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.beginDragHandler);
			for (int i = 1; i <= steps; i++)
			{
				Vector3 next = Vector3.Lerp(from, to, (float)i / steps);
				_pointer.delta = next - Input.mousePosition;
				Input.mousePosition = next;
				_pointer.position = next;
				if (_pointer.pointerDrag) ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.dragHandler);
				RunFrames(1);
			}
			Input.SetButton(0, false);
			if (_pointer.pointerPress) ExecuteEvents.Execute(_pointer.pointerPress, _pointer, ExecuteEvents.pointerUpHandler);
			if (_pointer.pointerDrag) ExecuteEvents.Execute(_pointer.pointerDrag, _pointer, ExecuteEvents.endDragHandler);
			_pointer = null;
			RunFrames(1);
		}

		public static void SendApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static void SendApplicationQuit()
		{
			foreach (GameObject go in Engine.LiveObjects())
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour && !c._destroyed) Engine.CallMessage(c, "OnApplicationQuit");
		}

		internal static void Write(string kind, object message)
		{
			string line = kind + ": " + (message != null ? message.ToString() : "Null");
			LogLines.Add(line);
			if (Echo) Console.WriteLine(line);
		}
	}
}
