// Stand-in for DOTween (DG.Tweening; the library is not available here): a small tween engine that EngineLoop steps
// once per frame. Tweens move values over time with delay, ease, OnComplete, sequences, unscaled time and Kill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG
{
	// The scripts say `using DG;`, so the namespace has to exist.
	internal static class NamespaceAnchor { }
}

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);
	public delegate void TweenCallback();

	public static class DOTween
	{
		static readonly List<Tween> running = new List<Tween>();

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Play(new Tweener(duration, () =>
			{
				float from = getter();
				return e => setter(from + (endValue - from) * e);
			}, () => setter(endValue)));
		}

		public static Sequence Sequence() { return Play(new Sequence()); }

		// Kills every running tween whose target is this object; with complete, each jumps to its end first.
		public static int Kill(object target, bool complete = false)
		{
			int count = 0;
			if (target == null) return 0;
			foreach (Tween t in running.ToArray())
				if (t.alive && ReferenceEquals(t.target, target)) { t.Kill(complete); count++; }
			return count;
		}

		internal static T Play<T>(T tween) where T : Tween
		{
			running.Add(tween);
			return tween;
		}

		// Forgets every tween, for a fresh start (meant to be called from EngineLoop.Reset).
		internal static void Reset() { running.Clear(); }

		// Called once per frame by EngineLoop. Tweens made during this step (e.g. in an OnComplete) start next frame.
		internal static void Step()
		{
			foreach (Tween t in running.ToArray())
			{
				if (!t.alive) continue;
				if (t.TargetGone()) { t.alive = false; continue; }
				try { t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime); }
				catch (Exception e)
				{
					t.alive = false;
					Debug.LogWarning("DOTween: a tween's target or value went missing, the tween was killed (" + e.GetType().Name + ": " + e.Message + ")");
				}
			}
			running.RemoveAll(t => !t.alive);
		}
	}

	public abstract class Tween
	{
		public object target;
		internal bool alive = true, unscaled;
		internal float delay, delayDone;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve easeCurve;
		internal TweenCallback onComplete;

		public bool IsPlaying() { return alive; }

		public void Kill(bool complete = false)
		{
			if (!alive) return;
			if (complete)
			{
				delayDone = delay;
				Run(float.PositiveInfinity);
				if (alive) Finish();
			}
			alive = false;
		}

		internal bool TargetGone() { return target is UnityEngine.Object o && o == null; }

		// Moves the tween on by dt seconds: first its delay, then its own timeline. Returns the time left over once it
		// has finished (>= 0), or a negative number while it still runs.
		internal float Advance(float dt)
		{
			if (delayDone < delay)
			{
				delayDone += dt;
				if (delayDone < delay) return -1;
				dt = delayDone - delay;
				delayDone = delay;
			}
			float left = Run(dt);
			if (left < 0 || !alive) return -1;
			Finish();
			return left;
		}

		internal abstract float Run(float dt);

		void Finish()
		{
			alive = false;
			Callback(onComplete);
		}

		internal static void Callback(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal float Eased(float t) { return easeCurve != null ? EaseMath.ByCurve(easeCurve, t) : EaseMath.Evaluate(ease, t); }
	}

	// One value moving from where it is when the tween starts (after its delay) to its end value.
	public sealed class Tweener : Tween
	{
		readonly float duration;
		readonly Func<Action<float>> startup;
		readonly Action applyEnd;
		Action<float> apply;
		float elapsed;

		// startup reads the start value and returns the setter for an eased fraction; applyEnd sets the exact end value.
		internal Tweener(float duration, Func<Action<float>> startup, Action applyEnd)
		{
			this.duration = duration;
			this.startup = startup;
			this.applyEnd = applyEnd;
		}

		internal override float Run(float dt)
		{
			if (apply == null) apply = startup();
			elapsed += dt;
			if (elapsed < duration)
			{
				apply(Eased(elapsed / duration));
				return -1;
			}
			applyEnd();
			return elapsed - duration;
		}
	}

	// A timeline of parts played one after the other.
	public sealed class Sequence : Tween
	{
		readonly List<(float interval, TweenCallback callback)> parts = new List<(float, TweenCallback)>();
		int current;
		float inPart;

		/// <summary>
		/// Run never reads the ease, so SetEase does nothing to a sequence in this stub, unlike
		/// DOTween, which eases the whole sequence.
		/// </summary>
		internal Sequence() { ease = Ease.Linear; }

		public Sequence AppendInterval(float interval)
		{
			parts.Add((interval, null));
			return this;
		}
		public Sequence AppendCallback(TweenCallback callback)
		{
			parts.Add((0, callback));
			return this;
		}

		internal override float Run(float dt)
		{
			while (current < parts.Count)
			{
				var part = parts[current];
				if (part.callback != null)
				{
					current++;
					Callback(part.callback);
					if (!alive) return -1;
				}
				else
				{
					inPart += dt;
					if (inPart < part.interval) return -1;
					dt = inPart - part.interval;
					inPart = 0;
					current++;
				}
			}
			return dt;
		}
	}

	// A pair of colours (a line's start and end colour).
	public struct Color2
	{
		public Color ca, cb;
		public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
	}
}
