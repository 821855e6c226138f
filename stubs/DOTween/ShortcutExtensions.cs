// Stand-in for DOTween's shortcut and settings extensions (the library is not available here): DOMove, DOScale,
// DORotate, DOColor, DOFade ... on the engine's objects, each with its object as target, and SetEase/SetDelay/...
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.easeCurve = null;
			return t;
		}
		public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
		{
			t.easeCurve = curve;
			return t;
		}
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}
		// true: runs on unscaled time, so it moves while Time.timeScale is 0.
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.unscaled = isIndependentUpdate;
			return t;
		}
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		static Tweener Make(object target, float duration, Func<Action<float>> startup, Action applyEnd)
		{
			var tween = new Tweener(duration, startup, applyEnd);
			tween.target = target;
			return DOTween.Play(tween);
		}

		static Tweener Move(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
		{
			return Make(target, duration, () =>
			{
				Vector3 from = get();
				return e => set(from + (end - from) * e);
			}, () => set(end));
		}

		// One axis moves; the others keep whatever they are at each step.
		static Tweener MoveAxis(object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end)
		{
			return Make(target, duration, () =>
			{
				float from = Axis(get(), axis);
				return e => set(WithAxis(get(), axis, from + (end - from) * e));
			}, () => set(WithAxis(get(), axis, end)));
		}

		static float Axis(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }
		static Vector3 WithAxis(Vector3 v, int axis, float value)
		{
			if (axis == 0) v.x = value;
			else if (axis == 1) v.y = value;
			else v.z = value;
			return v;
		}

		// Euler angles the short way round on each axis.
		static Tweener Turn(object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Vector3 endEuler)
		{
			return Make(target, duration, () =>
			{
				Vector3 from = get().eulerAngles;
				Vector3 change = new Vector3(Mathf.DeltaAngle(from.x, endEuler.x), Mathf.DeltaAngle(from.y, endEuler.y), Mathf.DeltaAngle(from.z, endEuler.z));
				return e => set(Quaternion.Euler(from + change * e));
			}, () => set(Quaternion.Euler(endEuler)));
		}

		static Tweener TurnTo(object target, float duration, Func<Quaternion> get, Action<Quaternion> set, Quaternion end)
		{
			return Make(target, duration, () =>
			{
				Quaternion from = get();
				return e => set(Quaternion.SlerpUnclamped(from, end, e));
			}, () => set(end));
		}

		static Tweener Tint(object target, float duration, Func<Color> get, Action<Color> set, Color end)
		{
			return Make(target, duration, () =>
			{
				Color from = get();
				return e => set(Mix(from, end, e));
			}, () => set(end));
		}

		static Color Mix(Color a, Color b, float e)
		{
			return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			return Move(target, duration, () => target.position, v => target.position = v, endValue);
		}
		public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
		{
			return MoveAxis(target, duration, () => target.position, v => target.position = v, 2, endValue);
		}
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Move(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);
		}
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return MoveAxis(target, duration, () => target.localPosition, v => target.localPosition = v, 1, endValue);
		}
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Move(target, duration, () => target.localScale, v => target.localScale = v, endValue);
		}
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			return Turn(target, duration, () => target.rotation, q => target.rotation = q, endValue);
		}
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			return Turn(target, duration, () => target.localRotation, q => target.localRotation = q, endValue);
		}
		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return TurnTo(target, duration, () => target.rotation, q => target.rotation = q, endValue);
		}
		public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return TurnTo(target, duration, () => target.localRotation, q => target.localRotation = q, endValue);
		}

		public static Tweener DOColor(this Material target, Color endValue, float duration)
		{
			return Tint(target, duration, () => target.color, c => target.color = c, endValue);
		}
		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return Tint(target, duration, () => target.GetColor(property), c => target.SetColor(property, c), endValue);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			endValue = Mathf.Clamp01(endValue);
			return Make(target, duration, () =>
			{
				float from = target.volume;
				return e => target.volume = from + (endValue - from) * e;
			}, () => target.volume = endValue);
		}

		// Runs from the given start colours (not the line's current ones) to the end colours.
		public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
		{
			return Make(target, duration, () => e =>
			{
				target.startColor = Mix(startValue.ca, endValue.ca, e);
				target.endColor = Mix(startValue.cb, endValue.cb, e);
			}, () =>
			{
				target.startColor = endValue.ca;
				target.endColor = endValue.cb;
			});
		}

		// Kills the tweens whose target is this component (a transform's moves, a source's fades ...).
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
