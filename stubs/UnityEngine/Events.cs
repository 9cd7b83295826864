// Stand-in for the Unity engine: UnityEvent and UnityAction. The listeners a host adds while it builds
// a scene or a prefab stand for the ones the scene would have serialized: Instantiate copies those,
// pointed at the copies of their targets, as Unity copies persistent calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal static bool Persisting { get { return Engine.Loading || Engine.CreatingAssets; } }

		internal abstract UnityEventBase CloneFor(Func<object, object> remap);

		internal static List<T> Remapped<T>(List<T> calls, Func<object, object> remap) where T : class
		{
			List<T> copy = new List<T>();
			foreach (T call in calls)
			{
				Delegate d = call as Delegate;
				object target = remap(d.Target);
				copy.Add(target == d.Target ? call : (T)(object)Delegate.CreateDelegate(typeof(T), target, d.Method));
			}
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();
		[NonSerialized] private List<UnityAction> _persistent = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			Listeners().Add(call);
			// Unlike Unity, where AddListener only ever adds a runtime listener, this also records
			// the call as persistent whenever Persisting holds, so CloneFor later copies it to an
			// instantiated object.
			if (Persisting) _persistent.Add(call);
		}

		public void Invoke() { foreach (UnityAction call in Listeners().ToArray()) call(); }

		private List<UnityAction> Listeners() { return _listeners ?? (_listeners = new List<UnityAction>()); }

		internal override UnityEventBase CloneFor(Func<object, object> remap)
		{
			UnityEvent copy = (UnityEvent)Activator.CreateInstance(GetType(), true);
			copy._persistent = Remapped(_persistent, remap);
			copy._listeners = new List<UnityAction>(copy._persistent);
			return copy;
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
		[NonSerialized] private List<UnityAction<T0>> _persistent = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			Listeners().Add(call);
			if (Persisting) _persistent.Add(call);
		}

		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners().ToArray()) call(arg0); }

		private List<UnityAction<T0>> Listeners() { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); }

		internal override UnityEventBase CloneFor(Func<object, object> remap)
		{
			UnityEvent<T0> copy = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
			copy._persistent = Remapped(_persistent, remap);
			copy._listeners = new List<UnityAction<T0>>(copy._persistent);
			return copy;
		}
	}
}
