// Stand-in for the Unity engine: UnityEvent and its generic forms. Listeners added at run time are
// not serialized, so a copied object (Instantiate) starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);
	public delegate void UnityAction<T0, T1> (T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2> (T0 arg0, T1 arg1, T2 arg2);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		internal List<Delegate> calls = new List<Delegate> ();

		public void RemoveAllListeners () { calls.Clear (); }

		internal void Add (Delegate call) { calls.Add (call); }
		internal void Remove (Delegate call) { calls.Remove (call); }

		internal void Raise (params object[] args) {
			foreach (Delegate call in calls.ToArray ()) {
				try {
					call.DynamicInvoke (args);
				} catch (System.Reflection.TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener (UnityAction call) { Add (call); }
		public void RemoveListener (UnityAction call) { Remove (call); }
		public void Invoke () { Raise (); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener (UnityAction<T0> call) { Add (call); }
		public void RemoveListener (UnityAction<T0> call) { Remove (call); }
		public void Invoke (T0 arg0) { Raise (arg0); }
	}

	/// <summary>
	/// The two- and three-argument events in this stub have no AddListener or RemoveListener, so
	/// they never get listeners, whereas Unity offers both on them.
	/// </summary>
	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		public void Invoke (T0 arg0, T1 arg1) { Raise (arg0, arg1); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void Invoke (T0 arg0, T1 arg1, T2 arg2) { Raise (arg0, arg1, arg2); }
	}
}
