// Stand-in for the Unity engine: the headless player loop. It keeps every live GameObject, sends the
// MonoBehaviour messages by reflection (private ones too), runs coroutines and Invoke on simulated
// time, destroys objects at the end of the frame and clones hierarchies for Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal string _methodName;
		internal IEnumerator _root;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _stopped, _done, _endOfFrame, _yieldedAtEnd;
		internal int _lastFrame = -1;
		internal float _waitUntil = -1f;
		internal object _waitFor;
	}

	internal static class Engine
	{
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly List<GameObject> _objects = new List<GameObject>();
		private static readonly List<Object> _toDestroy = new List<Object>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
		private static readonly Dictionary<(Type, string, int, Type), MethodInfo> _methods = new Dictionary<(Type, string, int, Type), MethodInfo>();
		internal static bool CreatingAssets;
		internal static bool Loading;

		private class InvokeEntry
		{
			public MonoBehaviour owner;
			public string name;
			public float due, repeat;
		}

		internal static void Register(GameObject go) { _objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in _objects.ToArray()) if (!go._destroyed && !go._isAsset) yield return go;
		}

		internal static IEnumerable<Object> AllObjects()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (go._destroyed) continue;
				yield return go;
				foreach (Component c in go._components.ToArray()) if (!c._destroyed) yield return c;
			}
			foreach (Object asset in Resources.LoadedAssets()) yield return asset;
		}

		internal static void Reset()
		{
			foreach (GameObject go in _objects.ToArray()) go._destroyed = true;
			foreach (GameObject go in _objects) foreach (Component c in go._components) c._destroyed = true;
			_objects.Clear();
			_toDestroy.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			Loading = false;
			CreatingAssets = false;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, int argCount, Type argType = null)
		{
			(Type, string, int, Type) key = (type, name, argCount, argType);
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] p = m.GetParameters();
					if (p.Length != argCount) continue;
					if (argCount == 1 && argType != null && !p[0].ParameterType.IsAssignableFrom(argType) && !(argType.IsPrimitive && p[0].ParameterType.IsPrimitive)) continue;
					found = m;
					break;
				}
			}
			_methods[key] = found;
			return found;
		}

		// Calls a message with no argument on one component, as the engine does (exceptions logged).
		internal static void CallMessage(Component c, string name)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 0);
			if (m != null) Call(c, m, null);
		}

		internal static object Call(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine, null);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				if (!(c is MonoBehaviour) || c._destroyed) continue;
				MethodInfo m = value != null ? FindMethod(c.GetType(), name, 1, value.GetType()) : null;
				object[] args = null;
				if (m != null) args = new[] { ConvertArg(value, m.GetParameters()[0].ParameterType) };
				else
				{
					m = FindMethod(c.GetType(), name, 0);
					if (m == null && value == null)
					{
						m = FindMethod(c.GetType(), name, 1);
						if (m != null) args = new object[] { null };
					}
				}
				if (m == null) continue;
				received = true;
				Call(c, m, args);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		private static object ConvertArg(object value, Type to)
		{
			if (value == null || to.IsInstanceOfType(value)) return value;
			return Convert.ChangeType(value, to);
		}

		// ---- lifetime ----

		internal static void ComponentAdded(Component c)
		{
			if (c._gameObject._wasActiveInHierarchy) Wake(c);
		}

		private static void Wake(Component c)
		{
			if (!c._awoken)
			{
				c._awoken = true;
				if (c is MonoBehaviour) CallMessage(c, "Awake");
			}
			if (c is MonoBehaviour mb && mb.enabled && !c._destroyed && c._gameObject.activeInHierarchy) CallMessage(c, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (Loading || CreatingAssets || !go.activeInHierarchy) return;
			ActivateTree(go.transform);
		}

		private static void ActivateTree(Transform t)
		{
			GameObject go = t.gameObject;
			if (!go._activeSelf || go._destroyed) return;
			if (!go._wasActiveInHierarchy)
			{
				go._wasActiveInHierarchy = true;
				foreach (Component c in go._components.ToArray())
				{
					if (c._destroyed) continue;
					Wake(c);
					if (!go.activeInHierarchy) return;
				}
			}
			foreach (Transform child in t._children.ToArray()) ActivateTree(child);
		}

		internal static void Deactivate(GameObject go)
		{
			DeactivateTree(go.transform);
		}

		private static void DeactivateTree(Transform t)
		{
			GameObject go = t.gameObject;
			if (!go._wasActiveInHierarchy) return;
			go._wasActiveInHierarchy = false;
			foreach (Coroutine co in _coroutines) if (co._owner != null && co._owner._gameObject == go) co._stopped = true;
			foreach (Component c in go._components.ToArray())
				if (c is MonoBehaviour mb && mb.enabled && c._awoken) CallMessage(c, "OnDisable");
			foreach (Transform child in t._children.ToArray()) DeactivateTree(child);
		}

		internal static void DestroyLater(Object obj)
		{
			if (obj._pendingDestroy) return;
			obj._pendingDestroy = true;
			_toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				if (go._wasActiveInHierarchy) Deactivate(go);
				DestroyTree(go.transform);
				if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb && mb.enabled && c._awoken && c._gameObject.activeInHierarchy) CallMessage(c, "OnDisable");
				if (c._awoken && c is MonoBehaviour) CallMessage(c, "OnDestroy");
				c._destroyed = true;
				c._gameObject._components.Remove(c);
				DropSchedules(c);
			}
			else obj._destroyed = true;
		}

		private static void DestroyTree(Transform t)
		{
			foreach (Transform child in t._children.ToArray()) DestroyTree(child);
			GameObject go = t.gameObject;
			foreach (Component c in go._components.ToArray())
			{
				if (c._awoken && c is MonoBehaviour) CallMessage(c, "OnDestroy");
				c._destroyed = true;
				DropSchedules(c);
			}
			go._destroyed = true;
			_objects.Remove(go);
		}

		private static void DropSchedules(Component c)
		{
			foreach (Coroutine co in _coroutines) if (co._owner == c) co._stopped = true;
			_invokes.RemoveAll(i => i.owner == c);
		}

		internal static void FlushDestroyed()
		{
			while (_toDestroy.Count > 0)
			{
				Object[] list = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		// Destroys every object of the scenes being left (all but DontDestroyOnLoad ones).
		internal static void UnloadScene()
		{
			FlushDestroyed();
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && !go._isAsset && go.transform.parent == null && go._scene.name != SceneManager.DontDestroyOnLoadScene.name)
					DestroyNow(go);
		}

		internal static void ActivateScene(Scene scene)
		{
			foreach (GameObject go in _objects.ToArray())
				if (!go._destroyed && !go._isAsset && go.transform.parent == null && go._scene.handle == scene.handle)
					Activate(go);
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { _owner = owner, _methodName = methodName, _root = routine };
			co._stack.Push(routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in _coroutines)
			{
				if (co._owner != owner) continue;
				if (methodName != null && co._methodName != methodName) continue;
				if (routine != null && co._root != routine) continue;
				co._stopped = true;
			}
		}

		private static bool Waiting(Coroutine co)
		{
			if (co._waitUntil >= 0f)
			{
				if (Time.time < co._waitUntil) return true;
				co._waitUntil = -1f;
			}
			if (co._waitFor != null)
			{
				object w = co._waitFor;
				bool wait = w is Coroutine c ? !(c._done || c._stopped)
					: w is AsyncOperation op ? !op.isDone
					: w is CustomYieldInstruction cy && cy.keepWaiting;
				if (wait) return true;
				co._waitFor = null;
			}
			return false;
		}

		// Runs a coroutine until its next yield and records what it waits for.
		private static void Step(Coroutine co)
		{
			while (!co._stopped && co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co._stopped = true;
					break;
				}
				if (!more)
				{
					co._stack.Pop();
					continue;
				}
				object y = top.Current;
				co._lastFrame = Time.frameCount;
				co._yieldedAtEnd = _inEndPhase;
				if (y is WaitForSeconds ws) co._waitUntil = Time.time + ws._seconds;
				else if (y is WaitForEndOfFrame) co._endOfFrame = true;
				else if (y is Coroutine || y is AsyncOperation || y is CustomYieldInstruction) co._waitFor = y;
				else if (y is IEnumerator nested) { co._stack.Push(nested); continue; }
				return;
			}
			co._done = true;
		}

		private static bool _inEndPhase;

		// A coroutine resumes in the frame after its yield; one waiting for the end of the frame resumes
		// at the end of the frame in which it yielded.
		private static void RunCoroutines(bool endOfFrame)
		{
			_inEndPhase = endOfFrame;
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._stopped || co._done || co._endOfFrame != endOfFrame) continue;
				if (co._lastFrame == Time.frameCount && (!endOfFrame || co._yieldedAtEnd)) continue;
				if (co._owner._destroyed) { co._stopped = true; continue; }
				if (Waiting(co)) continue;
				co._endOfFrame = false;
				Step(co);
			}
			_coroutines.RemoveAll(c => c._stopped || c._done);
			_inEndPhase = false;
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			_invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.time + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			_invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return _invokes.Exists(i => i.owner == owner && i.name == name);
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry entry in _invokes.ToArray())
			{
				if (!_invokes.Contains(entry) || Time.time < entry.due) continue;
				if (entry.repeat > 0f) entry.due += entry.repeat; else _invokes.Remove(entry);
				if (entry.owner._destroyed) continue;
				MethodInfo m = FindMethod(entry.owner.GetType(), entry.name, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.name + " couldn't be called.");
				else Call(entry.owner, m, null);
			}
		}

		// ---- the frame ----

		private static IEnumerable<MonoBehaviour> ActiveBehaviours()
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && !c._destroyed && c._awoken) yield return mb;
			}
		}

		private static void Broadcast(List<MonoBehaviour> behaviours, string message)
		{
			foreach (MonoBehaviour mb in behaviours)
				if (mb._started && !mb._destroyed && mb.isActiveAndEnabled) CallMessage(mb, message);
		}

		/// <summary>
		/// Each frame calls FixedUpdate exactly once, before Update, whereas Unity runs it on its
		/// own fixed timestep, zero or more times a frame. Behaviours get every message in the
		/// order their objects were registered and their components added, with no script execution
		/// order applied as Unity's project settings allow.
		/// </summary>
		internal static void Frame()
		{
			Time.Advance();
			SceneManager.ProcessLoads();
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				if (mb._started || !mb.isActiveAndEnabled) continue;
				mb._started = true;
				CallMessage(mb, "Start");
			}
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>(ActiveBehaviours());
			Broadcast(behaviours, "FixedUpdate");
			Physics2D.SendTriggers();
			Input.BeginFrame();
			Broadcast(behaviours, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go._components.ToArray()) if (!c._destroyed && (!(c is Behaviour b) || b.enabled)) c.EngineTick(Time.deltaTime);
			}
			Broadcast(behaviours, "LateUpdate");
			RunCoroutines(true);
			FlushDestroyed();
			Input.EndFrame();
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour mb in ActiveBehaviours())
			{
				MethodInfo m = FindMethod(mb.GetType(), message, 1);
				if (m != null) Call(mb, m, new[] { arg });
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool loading = Loading;
			Loading = true;
			GameObject clone = CloneTree(source.transform, map);
			Loading = loading;
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, IsEngineType(pair.Key.GetType()));
			if (parent != null) clone.transform.SetParent(parent, false);
			if (place) { clone.transform.position = position; clone.transform.rotation = rotation; }
			Activate(clone);
			return original is Component ? map[original] : clone;
		}

		private static GameObject CloneTree(Transform source, Dictionary<Object, Object> map)
		{
			GameObject src = source.gameObject;
			Transform t = source is RectTransform ? new RectTransform() : new Transform();
			GameObject go = new GameObject(src.name, src._activeSelf, false, t);
			go.layer = src.layer;
			go.tag = src.tag;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if (source is RectTransform rs) ((RectTransform)t).sizeDelta = rs.sizeDelta;
			map[src] = go;
			map[source] = t;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
				go._components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source._children)
			{
				GameObject childCopy = CloneTree(child, map);
				childCopy.transform.SetParent(t, false);
			}
			return go;
		}

		private static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool allFields)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(AnyInstance))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!allFields && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, allFields));
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow)
		{
			if (value == null) return null;
			if (value is Object o)
			{
				Object mapped;
				return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (shallow || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			if (value is UnityEngine.Events.UnityEventBase e)
				return e.CloneFor(target => target is Object t && map != null && map.ContainsKey(t) ? map[t] : target);
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, false), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map, false));
				return copy;
			}
			Type vt = value.GetType();
			if (vt.IsSerializable && !vt.IsValueType && !(value is Delegate))
			{
				object copy = Activator.CreateInstance(vt, true);
				CopyFields(value, copy, map, false);
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		private static float _timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// There is no smoothing: unlike Unity, this is always the current deltaTime.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

		internal static void Advance()
		{
			// The step is fixed at one over the target frame rate, or a sixtieth of a second when
			// none is set, rather than the measured frame time Unity uses; at 30 frames per second
			// each frame adds 0.0333 s to unscaledTime, and that times timeScale to time.
			float step = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			unscaledDeltaTime = step;
			deltaTime = step * _timeScale;
			time += deltaTime;
			unscaledTime += step;
			frameCount++;
		}

		internal static void Reset()
		{
			_timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			frameCount = 0;
		}
	}

	public static class Application
	{
		/// <summary>
		/// Always WindowsPlayer, unlike Unity, which reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		/// <summary>
		/// A relative path that this assembly may reset, not the player's data folder as in Unity.
		/// </summary>
		public static string dataPath { get; internal set; } = "data";
		public static string persistentDataPath { get; internal set; } = "save";
		public static string identifier { get { return "com.headless.player"; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always true, whereas Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Starts as NotReachable, so code that checks reachability sees no network until this
		/// assembly sets another value; Unity reports the device's real state.
		/// </summary>
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.NotReachable;
		/// <summary>
		/// Only logs the URL; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[Application] open URL " + url); }
		/// <summary>
		/// Only sets EngineHost.QuitRequested; the player is not closed from here as Unity's Quit
		/// would.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1920 by 1080 that only this assembly can change, not the size of a real window.
		/// </summary>
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static int sleepTimeout { get; set; }
	}

	public static class Debug
	{
		/// <summary>
		/// Always false, unlike Unity, which reports true in development builds and in the editor.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { EngineHost.Write("Log", message); }
		public static void LogWarning(object message) { EngineHost.Write("Warning", message); }
		public static void LogError(object message) { EngineHost.Write("Error", message); }
		/// <summary>
		/// Writes the exception's type name, its message and only the first line of its stack
		/// trace, where Unity logs the whole trace.
		/// </summary>
		public static void LogException(Exception exception) { EngineHost.Write("Exception", exception.GetType().Name + ": " + exception.Message + " " + FirstFrame(exception)); }

		private static string FirstFrame(Exception e)
		{
			string trace = e.StackTrace ?? string.Empty;
			int nl = trace.IndexOf('\n');
			return (nl > 0 ? trace.Substring(0, nl) : trace).Trim();
		}
	}
}
