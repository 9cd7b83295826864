// Stand-in for the Unity engine: renderers, materials, shaders, sprites, textures and other state-only assets.
// Headless: nothing is drawn; these keep the state the game sets and reads back.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material _sharedMaterial;
		[NonSerialized] private bool _ownsMaterial;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get
			{
				if (_sharedMaterial == null) _sharedMaterial = DefaultMaterial();
				return _sharedMaterial;
			}
			set { _sharedMaterial = value; _ownsMaterial = false; }
		}

		// Reading material gives this renderer its own copy of the shared material, once, as in Unity.
		public Material material
		{
			get
			{
				Material shared = sharedMaterial;
				if (!_ownsMaterial && shared != null)
				{
					_sharedMaterial = new Material(shared) { name = shared.name + " (Instance)" };
					_ownsMaterial = true;
				}
				return _sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		internal virtual Material DefaultMaterial() { return null; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }

		// Unity's Sprites-Default material, which carries a _Color tint.
		internal override Material DefaultMaterial()
		{
			Material m = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
			m.color = Color.white;
			return m;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component { }

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

		public Material() { }
		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<int, object> pair in source._values) _values[pair.Key] = pair.Value;
		}

		public Shader shader { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		// A property counts as present once it has been set (hosts declare a shader's properties this way).
		public bool HasProperty(string name) { return _values.ContainsKey(Shader.PropertyToID(name)); }

		public void SetFloat(string name, float value) { _values[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { _values[nameID] = value; }
		public float GetFloat(int nameID) { object v; return _values.TryGetValue(nameID, out v) && v is float f ? f : 0f; }

		public void SetColor(string name, Color value) { _values[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { object v; return _values.TryGetValue(Shader.PropertyToID(name), out v) && v is Color c ? c : default(Color); }

		public void SetVector(string name, Vector4 value) { _values[Shader.PropertyToID(name)] = value; }
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static int PropertyToID(string name)
		{
			int id;
			if (!_ids.TryGetValue(name, out id))
			{
				// Unity assigns its ids inside the engine. Here the first new name gets 1, the
				// next new name gets 2, and a repeated name gets its earlier id back.
				id = _ids.Count + 1;
				_ids[name] = id;
			}
			return id;
		}

		/// <summary>
		/// Unity returns null for a shader name it cannot find. This stub creates and caches a
		/// shader for any name, so Find never gives null.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader { name = name };
				_shaders[name] = shader;
			}
			return shader;
		}
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture() { }
		/// <summary>
		/// The depth argument is ignored here, while Unity keeps it as the texture's depth buffer
		/// size.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		/// <summary>
		/// The pivot argument is ignored here, while Unity stores it as the sprite's pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class TextAsset : Object
	{
		private readonly string _text;

		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { _text = text ?? string.Empty; }

		public string text { get { return _text; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(_text); } }

		public override string ToString() { return _text; }
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class TouchScreenKeyboard
	{
		/// <summary>
		/// Both arguments are ignored and nothing is shown, while in Unity an on-screen keyboard
		/// opens holding the given text.
		/// </summary>
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return new TouchScreenKeyboard(); }
	}

	public class GUI
	{
		// Only draws inside OnGUI, which the stand-in never calls.
		public static void Label(Rect position, string text) { }
	}

	public sealed class ParticleSystem : Component
	{
		private bool _emissionEnabled = true;

		public EmissionModule emission { get { return new EmissionModule(this); } }

		/// <summary>
		/// These bodies are empty in this stub, while in Unity they emit particles and start or
		/// stop playback.
		/// </summary>
		public void Emit(int count) { }
		public void Play() { }
		public void Stop() { }

		// A handle back to its system: writing through a copy changes the system, as in Unity.
		public struct EmissionModule
		{
			private readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system) { _system = system; }

			public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
		}
	}
}
