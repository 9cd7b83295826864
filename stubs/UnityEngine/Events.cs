// Stand-in for the Unity engine: UnityEvent and UnityAction. Listeners are the ones added at run time
// (hosts add the ones a scene would have serialized).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { Listeners().Add(call); }
		public void RemoveListener(UnityAction call) { Listeners().Remove(call); }

		public void Invoke() { foreach (UnityAction call in Listeners().ToArray()) call(); }

		private List<UnityAction> Listeners() { return _listeners ?? (_listeners = new List<UnityAction>()); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		[NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { Listeners().Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Listeners().Remove(call); }

		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners().ToArray()) call(arg0); }

		private List<UnityAction<T0>> Listeners() { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); }
	}
}
