// Stand-in for the Unity engine: VideoPlayer and VideoClip. Headless: nothing is shown; a playing video's
// time advances each frame and loopPointReached is raised when the clip's length has played.
using System;

namespace UnityEngine.Video
{
	public sealed class VideoClip : Object
	{
		// Settable so that hosts can make placeholder clips of a given length (seconds).
		public double length { get; set; }
	}

	public sealed class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		private VideoClip _clip;
		[NonSerialized] private bool _playing;
		[NonSerialized] private double _time;

		[field: NonSerialized] public event EventHandler loopPointReached;

		// A new clip stops the player and starts from its beginning.
		public VideoClip clip { get { return _clip; } set { _clip = value; _playing = false; _time = 0; } }
		public Camera targetCamera { get; set; }
		public ushort controlledAudioTrackCount { get; set; }
		public bool isPlaying { get { return _playing; } }

		public void Prepare() { }

		public void Play() { if (clip != null) _playing = true; }

		public void Pause() { _playing = false; }

		public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
		public void EnableAudioTrack(ushort trackIndex, bool enabled) { }

		// Not looping: at the clip's end the player stops and, as in Unity, raises loopPointReached.
		internal override void EngineTick(float deltaTime)
		{
			if (!_playing || clip == null) return;
			_time += deltaTime;
			if (_time < clip.length) return;
			_playing = false;
			_time = 0;
			loopPointReached?.Invoke(this);
		}
	}
}
