// Replacement for DOTween: Transform.DOMove with DOTween's default ease (OutQuad), and OnComplete.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal TweenCallback onComplete;
		internal int startFrame;
	}

	public class Tweener : Tween
	{
		internal readonly Transform target;
		Vector3 _start;
		Vector3 _end;
		float _duration;
		float _elapsed;
		bool _snapping;
		bool _started;

		internal Tweener(Transform target, Vector3 end, float duration, bool snapping)
		{
			this.target = target;
			_end = end;
			_duration = duration;
			_snapping = snapping;
		}

		// Moves the target one frame on (from where it stood on the first frame) and says whether the tween has ended.
		internal bool Advance(float deltaTime)
		{
			if (!_started)
			{
				_start = target.position;
				_started = true;
			}
			_elapsed += deltaTime;
			float t = _duration <= 0f ? 1f : Math.Min(_elapsed / _duration, 1f);
			Vector3 position = t >= 1f ? _end : Vector3.Lerp(_start, _end, t * (2f - t));
			if (_snapping)
				position = new Vector3((float)Math.Round(position.x), (float)Math.Round(position.y), (float)Math.Round(position.z));
			target.position = position;
			return t >= 1f;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Tweener tweener = new Tweener(target, endValue, duration, snapping);
			DOTween.Add(tweener);
			return tweener;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
