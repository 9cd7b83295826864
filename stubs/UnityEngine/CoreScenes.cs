// Stand-in for the Unity engine: scenes (SceneManager, LoadScene / LoadSceneAsync held at 0.9 until
// activation, sceneLoaded), Resources.Load from data/Resources, ScriptableObject from plain JSON, and
// asset bundles read through WWW / Caching from file:/// URLs. A bundle file is a blank placeholder:
// a text list of the asset names and scene paths (ending in .unity) it holds; art loads as blank
// placeholders and a scene path loads as a scene built by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		internal string _name;
		public string name { get { return _name; } }
		public bool isLoaded { get { return handle != 0 && SceneManager.IsLoaded(handle); } }
		public bool IsValid() { return handle != 0; }
	}

	public static class SceneManager
	{
		private static int _nextHandle = 1;
		private static Scene _active;
		private static readonly List<AsyncOperation> _queue = new List<AsyncOperation>();
		internal static readonly Scene DontDestroyOnLoadScene = new Scene { handle = -1, _name = "DontDestroyOnLoad" };

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return _active; }

		internal static bool IsLoaded(int handle) { return handle == -1 || handle == _active.handle; }

		public static void LoadScene(string sceneName) { Enqueue(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Enqueue(sceneName); }

		private static AsyncOperation Enqueue(string sceneName)
		{
			if (sceneName.EndsWith(".unity") && !AssetBundle.HoldsScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			AsyncOperation op = new AsyncOperation { _scene = Path.GetFileNameWithoutExtension(sceneName) };
			_queue.Add(op);
			return op;
		}

		// Once a frame: a queued load reaches 0.9 and waits there until its activation is allowed.
		internal static void ProcessLoads()
		{
			while (_queue.Count > 0)
			{
				AsyncOperation op = _queue[0];
				if (op._progress < 0.9f) { op._progress = 0.9f; return; }
				if (!op.allowSceneActivation) return;
				_queue.RemoveAt(0);
				Load(op._scene);
				op._progress = 1f;
				op._done = true;
			}
		}

		internal static void Load(string sceneName)
		{
			Engine.UnloadScene();
			_active = new Scene { handle = _nextHandle++, _name = sceneName };
			Engine.Loading = true;
			bool built = false;
			try
			{
				built = EngineHost.SceneBuilder != null && EngineHost.SceneBuilder(sceneName);
			}
			finally
			{
				Engine.Loading = false;
			}
			if (!built) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			Engine.ActivateScene(_active);
			if (sceneLoaded != null) sceneLoaded(_active, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			_queue.Clear();
			_active = default(Scene);
			sceneLoaded = null;
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SceneManagement;

	public class AsyncOperation : YieldInstruction
	{
		internal string _scene;
		internal float _progress;
		internal bool _done;
		public float progress { get { return _progress; } }
		public bool isDone { get { return _done; } }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// Stored only and never read in this stub, unlike Unity, which uses priority to order
		/// pending async operations.
		/// </summary>
		public int priority { get; set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// This only constructs the instance, while Unity's CreateInstance also calls Awake and
		/// OnEnable on it.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal static IEnumerable<Object> LoadedAssets() { return new List<Object>(_loaded.Values); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object found;
			if (_loaded.TryGetValue(key, out found) && found) return found;
			string file = FindFile(Path.Combine(Application.dataPath, "Resources", path));
			found = null;
			if (systemTypeInstance == typeof(GameObject)) found = EngineHost.BuildPrefab(path, false);
			else if (systemTypeInstance == typeof(TextAsset) || (systemTypeInstance == typeof(Object) && file != null))
			{
				if (file != null) found = new TextAsset(File.ReadAllText(file));
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !Placeholders.IsArt(systemTypeInstance))
			{
				if (file != null) found = Json.Read(File.ReadAllText(file), systemTypeInstance);
			}
			else found = Placeholders.Create(systemTypeInstance, path);
			if (found == null) return null;
			found.name = Path.GetFileName(path);
			_loaded[key] = found;
			return found;
		}

		private static string FindFile(string pathWithoutExtension)
		{
			string dir = Path.GetDirectoryName(pathWithoutExtension);
			if (!Directory.Exists(dir)) return null;
			string baseName = Path.GetFileName(pathWithoutExtension);
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == baseName || Path.GetFileName(f) == baseName) return f;
			return null;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])FindObjectsOfTypeAll(typeof(T)); }

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in Engine.AllObjects()) if (type.IsInstanceOfType(o)) found.Add(o);
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		internal static void Reset() { _loaded.Clear(); }
	}

	// Blank art: an asset of the asked engine type, named after its path.
	internal static class Placeholders
	{
		internal static bool IsArt(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
				&& type.Assembly == typeof(Object).Assembly && type != typeof(Object) && type != typeof(TextAsset) && type != typeof(ScriptableObject);
		}

		internal static Object Create(Type type, string path)
		{
			if (!IsArt(type)) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = Path.GetFileName(path);
			return o;
		}
	}

	// Fills the public (and [SerializeField]) fields of a ScriptableObject from a plain JSON object; a string
	// in an asset's place is the Resources path of the asset it references.
	internal static class Json
	{
		internal static Object Read(string text, Type type)
		{
			ScriptableObject target = ScriptableObject.CreateInstance(type);
			using (JsonDocument doc = JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Fill(target, doc.RootElement);
			return target;
		}

		private static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				JsonElement value;
				if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Convert(value, f.FieldType));
			}
		}

		private static object Convert(JsonElement json, Type type)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
			if (type.IsPrimitive) return System.Convert.ChangeType(json.GetDouble(), type);
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				Array a = Array.CreateInstance(element, json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray()) a.SetValue(Convert(item, element), i++);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) return json.ValueKind == JsonValueKind.String ? Resources.Load(json.GetString(), type) : null;
			object result = Activator.CreateInstance(type, true);
			Fill(result, json);
			return result;
		}
	}

	public sealed class AssetBundle : Object
	{
		private static readonly List<AssetBundle> _loadedBundles = new List<AssetBundle>();
		private readonly List<string> _entries = new List<string>();
		private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		private bool _unloaded;

		internal AssetBundle(string bundleName, IEnumerable<string> entries)
		{
			name = bundleName;
			foreach (string e in entries) if (e.Trim().Length > 0) _entries.Add(e.Trim());
			_loadedBundles.Add(this);
		}

		internal static bool HoldsScene(string path)
		{
			foreach (AssetBundle b in _loadedBundles) if (b._entries.Contains(path)) return true;
			return false;
		}

		public string[] GetAllScenePaths() { return _entries.FindAll(e => e.EndsWith(".unity")).ToArray(); }

		public Object LoadAsset(string name, Type type)
		{
			if (_unloaded) return null;
			string entry = _entries.Find(e => !e.EndsWith(".unity") && string.Equals(Path.GetFileNameWithoutExtension(e), name, StringComparison.OrdinalIgnoreCase));
			if (entry == null) return null;
			string key = entry + "|" + type.FullName;
			Object asset;
			if (_assets.TryGetValue(key, out asset) && asset) return asset;
			asset = type == typeof(GameObject) || type == typeof(Object) ? EngineHost.BuildPrefab(this.name + "/" + name, true) : Placeholders.Create(type, name);
			if (asset != null) _assets[key] = asset;
			return asset;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			// The request is already complete when it is returned, unlike Unity, where the load
			// finishes on a later frame.
			return new AssetBundleRequest { asset = LoadAsset<T>(name), _progress = 1f, _done = true };
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> all = new List<T>();
			foreach (string e in _entries)
			{
				if (e.EndsWith(".unity")) continue;
				T a = LoadAsset<T>(Path.GetFileNameWithoutExtension(e));
				if (a != null) all.Add(a);
			}
			return all.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_unloaded = true;
			_loadedBundles.Remove(this);
			if (unloadAllLoadedObjects) foreach (Object a in _assets.Values) Engine.DestroyNow(a);
			_assets.Clear();
		}

		internal static void Reset() { _loadedBundles.Clear(); }
	}

	public static class Caching
	{
		internal static readonly Dictionary<string, string[]> _cache = new Dictionary<string, string[]>();
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return _cache.ContainsKey(url + "#" + version); }
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string _url;
		private readonly int _doneFrame;
		private readonly string[] _bundleEntries;
		private readonly byte[] _bytes;
		private readonly bool _isBundle;
		private AssetBundle _bundle;
		private string _error;

		public WWW(string url) : this(url, false, 0) { }

		private WWW(string url, bool bundle, int version)
		{
			_url = url;
			_isBundle = bundle;
			// Every request finishes on the next frame, whatever its size, while Unity finishes
			// when the transfer ends.
			_doneFrame = Time.frameCount + 1;
			string cacheKey = url + "#" + version;
			if (bundle && Caching._cache.ContainsKey(cacheKey)) { _bundleEntries = Caching._cache[cacheKey]; return; }
			if (!url.StartsWith("file://"))
			{
				// Nothing is sent anywhere: a web page answers, empty, only while the host says the network is
				// reachable; web bundles never come.
				if (bundle || Application.internetReachability == NetworkReachability.NotReachable) _error = "Cannot connect to destination host";
				return;
			}
			string path = url.Substring("file://".Length);
			while (path.StartsWith("//")) path = path.Substring(1);
			if (!File.Exists(path))
			{
				_error = "Couldn't open file " + path;
				return;
			}
			_bytes = File.ReadAllBytes(path);
			if (bundle)
			{
				_bundleEntries = File.ReadAllLines(path);
				Caching._cache[cacheKey] = _bundleEntries;
			}
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, true, version); }

		public bool isDone { get { return Time.frameCount >= _doneFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? _error : null; } }
		public string url { get { return _url; } }
		public byte[] bytes { get { return isDone && _bytes != null ? _bytes : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
		public override bool keepWaiting { get { return !isDone; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!_isBundle || !isDone || _bundleEntries == null) return null;
				if (_bundle == null) _bundle = new AssetBundle(Path.GetFileName(_url), _bundleEntries);
				return _bundle;
			}
		}

		/// <summary>
		/// This does nothing, unlike Unity, whose Dispose aborts the download and frees its data.
		/// </summary>
		public void Dispose() { }
	}
}
