// Stand-in for the Unity engine: Animator, its controller and clips. Headless: nothing is animated; the
// Animator keeps one state per controller (named after a clip) whose time advances with scaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Motion : Object { }

	public sealed class AnimationClip : Motion
	{
		// Settable so that hosts can make placeholder clips of a given length.
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		// Settable so that hosts can make placeholder controllers; state names are the clip names.
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		private readonly string _name;
		private readonly int _fullPathHash;
		private readonly float _length;
		private readonly float _normalizedTime;

		internal AnimatorStateInfo(string name, int fullPathHash, float length, float normalizedTime)
		{
			_name = name;
			_fullPathHash = fullPathHash;
			_length = length;
			_normalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return _fullPathHash; } }
		public float length { get { return _length; } }
		// Counts loops: 2.5 is halfway through the third play.
		public float normalizedTime { get { return _normalizedTime; } }

		public bool IsName(string name) { return _name != null && (name == _name || name == Animator.BaseLayer + _name); }
	}

	public class Animator : Behaviour
	{
		internal const string BaseLayer = "Base Layer.";

		private RuntimeAnimatorController _controller;
		private float _speed = 1f;
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private readonly Dictionary<int, string> _hashes = new Dictionary<int, string>();
		[NonSerialized] private string _state;
		[NonSerialized] private float _stateTime;

		public float speed { get { return _speed; } set { _speed = value; } }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { _controller = value; _state = null; }
		}

		public bool isInitialized { get { return _controller != null && _gameObject != null && _gameObject.activeInHierarchy; } }

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs (Unity's own hash values differ, and the game never hard-codes one).
			uint hash = 2166136261;
			foreach (char c in name) hash = (hash ^ c) * 16777619;
			return (int)hash;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string state = CurrentState();
			if (state == null) return default(AnimatorStateInfo);
			float length = StateLength(state);
			return new AnimatorStateInfo(state, StringToHash(BaseLayer + state), length, length > 0f ? _stateTime / length : 1f);
		}

		// A normalized time of -Infinity keeps the time of a state that is already playing.
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (stateName == CurrentState()) return;
				normalizedTime = 0f;
			}
			_hashes[StringToHash(stateName)] = stateName;
			_hashes[StringToHash(BaseLayer + stateName)] = stateName;
			_state = stateName;
			_stateTime = normalizedTime * StateLength(stateName);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			CurrentState();
			string name;
			if (_hashes.TryGetValue(stateNameHash, out name)) Play(name, layer, normalizedTime);
			else Debug.LogWarning("Animator.GotoState: State could not be found");
		}

		// Headless there is no blend: the new state starts at once.
		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }

		public void SetTrigger(string name) { _parameters[name] = true; }
		public void ResetTrigger(string name) { _parameters[name] = false; }
		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public void SetFloat(string name, float value) { _parameters[name] = value; }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		public float GetFloat(string name) { object v; return _parameters.TryGetValue(name, out v) && v is float f ? f : 0f; }

		internal override void EngineTick(float deltaTime)
		{
			if (CurrentState() != null) _stateTime += deltaTime * _speed;
		}

		// With no state played yet, the controller's first clip is the default state.
		private string CurrentState()
		{
			if (_state == null && _controller != null && _controller.animationClips.Length > 0 && _controller.animationClips[0] != null)
				Play(_controller.animationClips[0].name, -1, 0f);
			return _state;
		}

		// A state named after no clip of the controller lasts one second, as an empty Unity state does.
		private float StateLength(string state)
		{
			if (_controller != null)
				foreach (AnimationClip clip in _controller.animationClips)
					if (clip != null && clip.name == state) return clip.length;
			return 1f;
		}
	}
}
