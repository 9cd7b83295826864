// Replacement for DOTween: Init and Clear, and the hidden runner that advances the live tweens each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum LogBehaviour
	{
	}

	public delegate void TweenCallback();

	public static class DOTween
	{
		static readonly List<Tweener> _tweens = new List<Tweener>();
		static DOTweenComponent _runner;

		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			StartRunner();
		}

		// Kills every tween without calling OnComplete. The runner holds no state, so it stays even when destroy is asked.
		public static void Clear(bool destroy = false)
		{
			_tweens.Clear();
		}

		internal static void Add(Tweener tweener)
		{
			StartRunner();
			tweener.startFrame = Time.frameCount;
			_tweens.Add(tweener);
		}

		internal static void Update(float deltaTime)
		{
			foreach (Tweener tweener in _tweens.ToArray())
			{
				// A tween made this frame starts on the next; a callback may have cleared it meanwhile.
				if (tweener.startFrame == Time.frameCount || !_tweens.Contains(tweener))
					continue;
				if (tweener.target == null)
				{
					_tweens.Remove(tweener);
				}
				else if (tweener.Advance(deltaTime))
				{
					_tweens.Remove(tweener);
					tweener.onComplete?.Invoke();
				}
			}
		}

		static void StartRunner()
		{
			if (_runner != null)
				return;
			GameObject go = new GameObject("[DOTween]");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<DOTweenComponent>();
		}
	}

	// The hidden runner.
	internal class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}
