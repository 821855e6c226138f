// Stand-in for UnityEngine's legacy Animation component, AnimationState, AnimationClip and AnimationEvent (Unity is not
// available here): clips have a length and events; a playing state advances with scaled time at its speed, fires its
// events on the GameObject's MonoBehaviours when their time is passed, and ends (or wraps) at the clip's end. Nothing
// is sampled or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Loop = 2, Default = 0 }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	public sealed class AnimationClip : Object
	{
		// Unity derives the length from the curves; here it is set where the clip is made (a blank clip lasts 1 s).
		public float length = 1f;
		public WrapMode wrapMode;
		List<AnimationEvent> eventList = new List<AnimationEvent>();

		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
			set { eventList = (value ?? new AnimationEvent[0]).OrderBy(e => e.time).ToList(); }
		}
		public void AddEvent(AnimationEvent evt) { eventList = eventList.Append(evt).OrderBy(e => e.time).ToList(); }
		internal List<AnimationEvent> EventList { get { return eventList; } }
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		[NonSerialized] float clock;
		[NonSerialized] bool playing;
		[NonSerialized] internal bool fresh;

		internal AnimationState() { }

		public float time { get { return clock; } set { clock = value; } }
		float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime
		{
			get { return length > 0 ? clock / length : 0f; }
			set { clock = value * length; }
		}
		internal bool enabled { get { return playing; } }

		internal void Start() { clock = 0; playing = true; fresh = true; }
		internal void Rewind() { clock = 0; playing = false; fresh = false; }

		// Moves the clock by dt, firing the events passed on the way (those at 0 on the first step); a Loop clip goes
		// on, any other stops at its end.
		internal void Advance(Animation owner, float dt)
		{
			const float eps = 1e-4f;
			float len = length;
			WrapMode mode = clip != null ? clip.wrapMode : WrapMode.Default;
			bool wraps = mode == WrapMode.Loop && len > 0;
			float from = fresh ? -eps : clock, to = clock + dt * Math.Max(speed, 0f);
			fresh = false;
			if (!wraps && to >= len - eps) to = len;
			clock = to;
			if (to > from)
			{
				if (!wraps) FireBetween(owner, from, to, 0);
				else
					for (int k = Math.Max(0, (int)Math.Floor(from / len)); k <= (int)Math.Floor(to / len) && playing; k++)
						FireBetween(owner, from, to, k * len);
			}
			if (playing && !wraps && clock >= len) Rewind();
		}

		void FireBetween(Animation owner, float from, float to, float offset)
		{
			if (clip == null) return;
			foreach (AnimationEvent e in clip.EventList.ToList())
			{
				if (!playing || owner == null) return;
				float at = offset + e.time;
				if (at > from && at <= to && e.time <= clip.length) owner.Fire(e);
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] int lastSeenFrame = -1;
		[NonSerialized] int touchFrame = -1;

		List<AnimationState> States
		{
			get
			{
				if (clip != null && !states.Any(s => s.name == clip.name)) states.Add(new AnimationState { name = clip.name, clip = clip });
				return states;
			}
		}

		public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }
		public bool isPlaying { get { return states.Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play()
		{
			if (clip == null) return false;
			return Play(clip.name);
		}
		// Plays the named state from its start (or goes on if it already plays) and stops the others.
		public bool Play(string animation)
		{
			touchFrame = Time.frameCount;
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in states)
				if (s != state) s.Rewind();
			if (!state.enabled) state.Start();
			return true;
		}

		public void Stop() { touchFrame = Time.frameCount; foreach (AnimationState s in states) s.Rewind(); }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("AddClip: clip is null"); return; }
			AnimationState existing = this[newName];
			if (existing != null) existing.clip = clip;
			else states.Add(new AnimationState { name = newName, clip = clip });
		}
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }

		public IEnumerator GetEnumerator() { return States.ToList().GetEnumerator(); }

		// An animation event: the named method on every MonoBehaviour of this GameObject, with the parameter its
		// signature asks for.
		internal void Fire(AnimationEvent e)
		{
			if (string.IsNullOrEmpty(e.functionName) || this == null) return;
			bool received = false;
			foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
			{
				if (m == null) continue;
				MethodInfo method = MonoBehaviour.FindMethod(m.GetType(), e.functionName);
				if (method == null) continue;
				received = true;
				ParameterInfo[] ps = method.GetParameters();
				object arg = null;
				if (ps.Length == 1)
				{
					Type t = ps[0].ParameterType;
					if (t == typeof(string)) arg = e.stringParameter;
					else if (t == typeof(AnimationEvent)) arg = e;
				}
				m.Call(e.functionName, arg);
			}
			if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + name + "' has no receiver!");
		}

		void Step(float dt)
		{
			int frame = Time.frameCount;
			if (lastSeenFrame != frame - 1 && touchFrame <= lastSeenFrame)
			{
				// Newly enabled and not played since: a disabled component stopped its states; enabling plays the clip.
				foreach (AnimationState s in states) s.Rewind();
				if (playAutomatically && clip != null) Play();
			}
			lastSeenFrame = frame;
			foreach (AnimationState s in states.ToList())
				if (s.enabled && this != null && enabled) s.Advance(this, dt);
		}

		// Called once per frame by the engine loop, on scaled time; it also moves the particle systems.
		internal static void StepAll()
		{
			foreach (Animation a in EngineLoop.Live<Animation>())
				if (a.enabled && a != null) a.Step(Time.deltaTime);
			ParticleSystem.StepAll();
		}
	}
}
