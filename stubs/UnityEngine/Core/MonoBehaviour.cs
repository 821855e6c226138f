// Stand-in for UnityEngine.MonoBehaviour, ScriptableObject, coroutines and yield instructions (Unity is not
// available here). Messages (Awake, Start, Update, ...) are found by name, private ones too, most-derived first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// Only constructs the instance: Unity's CreateInstance also sends Awake and OnEnable to
		/// the new ScriptableObject, which this stub never does.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awakeDone, startDone, enableSent;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();

		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			methodCache[(type, name)] = found;
			return found;
		}
		internal bool HasMessage(string name) { return FindMethod(GetType(), name) != null; }

		// Calls the message; an IEnumerator result runs as a coroutine, as Unity does for Start and SendMessage.
		internal object Call(string name, object arg = null)
		{
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null) return null;
			object result;
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				result = m.Invoke(this, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if (result is IEnumerator routine) return StartCoroutine(routine);
			return result;
		}

		/// <summary>
		/// Starts the routine even when the object is inactive; Unity refuses there, logs an error
		/// and returns null.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.MoveNext();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			Coroutine c = StartCoroutine(routine);
			c.methodName = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToList()) c.Stop(); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
	}

	// A running coroutine: a stack of IEnumerators (nested ones are pushed) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal bool finished;
		object waitFor;
		float resumeTime;
		internal bool atEndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal void Stop() { finished = true; stack.Clear(); owner.coroutines.Remove(this); }

		internal bool Ready(bool endOfFrame)
		{
			if (finished) return false;
			if (atEndOfFrame != endOfFrame) return false;
			switch (waitFor)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= resumeTime;
				case Coroutine c: return c.finished;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction y: return !y.keepWaiting;
				default: return true;
			}
		}

		internal void MoveNext()
		{
			while (!finished)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (finished) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				waitFor = y; atEndOfFrame = y is WaitForEndOfFrame;
				if (y is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); waitFor = null; continue; }
				if (y is CustomYieldInstruction || y is Coroutine || y is AsyncOperation) { if (!Ready(atEndOfFrame)) return; continue; }
				return;
			}
		}
	}
}
