// Stand-in for the Unity engine: AudioSource and AudioClip. Headless: silent; a playing source's time
// advances each frame and it stops at the clip's end unless it loops. A blank clip (loaded from a bundle
// or Resources) lasts one second.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private float _length = 1f;

		public float length { get { return _length; } }
		public bool preloadAudioData { get; private set; } = true;

		public bool UnloadAudioData() { return true; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, _length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] private bool _playing;
		[NonSerialized] private bool _paused;
		[NonSerialized] private float _time;
		[NonSerialized] private bool _awakeDone;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public bool isPlaying { get { return _playing && !_paused; } }
		public float time { get { return _time; } set { _time = value; } }

		// A source that is already playing starts over; a stopped one starts at the time last set.
		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (clip == null) return;
			if (_playing) _time = 0f;
			_playing = true;
			_paused = false;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_time = 0f;
		}

		public void Pause() { if (_playing) _paused = true; }
		public void UnPause() { _paused = false; }

		internal override void EngineTick(float deltaTime)
		{
			if (!_awakeDone)
			{
				// Stands in for play-on-awake: the first frame the source is alive.
				_awakeDone = true;
				if (playOnAwake && clip != null && !_playing) { Play(); return; }
			}
			if (!isPlaying) return;
			if (clip == null) { Stop(); return; }
			_time += deltaTime * pitch;
			if (_time < clip.length) return;
			if (!loop) Stop();
			else if (clip.length > 0f) _time %= clip.length;
		}
	}
}

namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}
}
