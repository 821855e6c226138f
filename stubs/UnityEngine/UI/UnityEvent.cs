// Stand-in for UnityEngine.Events (Unity is not available here): UnityAction and UnityEvent with listeners. Persistent
// listeners (what a scene or prefab file holds) are copied by Instantiate and survive RemoveAllListeners; listeners added
// with AddListener are run-time only, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> persistentCalls = new List<UnityAction>();
		[NonSerialized] List<UnityAction> calls = new List<UnityAction>();

		public UnityEvent() { }
		// The scene builders' way to put a call into the event as a scene file would.
		public void AddPersistentListener(UnityAction call) { persistentCalls.Add(call); }
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction call in persistentCalls.Concat(calls).ToList())
				call();
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		List<Delegate> persistentCalls = new List<Delegate>();
		[NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public UnityEvent() { }
		// A scene file's call may take the event's argument or none.
		public void AddPersistentListener(UnityAction<T0> call) { persistentCalls.Add(call); }
		public void AddPersistentListener(UnityAction call) { persistentCalls.Add(call); }
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in persistentCalls.Concat(calls).ToList())
			{
				if (call is UnityAction<T0> withArg) withArg(arg0);
				else ((UnityAction)call)();
			}
		}
	}
}
