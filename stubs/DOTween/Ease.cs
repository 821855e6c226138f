// Stand-in for DOTween's Ease (the library is not available here): the named ease shapes as Penner's equations,
// and easing by an AnimationCurve.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		InSine,
		OutQuad,
		InBack, OutBack,
		OutElastic,
		OutBounce,
		OutCirc
	}

	internal static class EaseMath
	{
		const float Overshoot = 1.70158f;
		const float HalfPi = (float)(Math.PI / 2);

		// t runs from 0 to 1; the result is 0 at the start and 1 at the end (it may leave [0,1] in between).
		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1 - (float)Math.Cos(t * HalfPi);
				case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
				case Ease.InBack: return t * t * ((Overshoot + 1) * t - Overshoot);
				case Ease.OutBack: { float u = t - 1; return 1 + u * u * ((Overshoot + 1) * u + Overshoot); }
				case Ease.OutElastic: return OutElastic(t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (t - 1) * (t - 1)));
				default: return t;
			}
		}

		// A decaying sine with a period of 0.3 of the tween, settling on 1.
		static float OutElastic(float t)
		{
			if (t <= 0) return 0;
			if (t >= 1) return 1;
			const float period = 0.3f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period)) + 1;
		}

		// Four falling parabolas, each bounce lower than the last.
		static float OutBounce(float t)
		{
			const float k = 7.5625f;
			if (t < 1 / 2.75f) return k * t * t;
			if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return k * t * t + 0.984375f;
		}

		// The curve is read over its own time span (up to its last key), as DOTween does.
		internal static float ByCurve(AnimationCurve curve, float t)
		{
			Keyframe[] keys = curve.keys;
			float span = keys.Length > 0 ? keys[keys.Length - 1].time : 1;
			return curve.Evaluate(t * span);
		}
	}
}
