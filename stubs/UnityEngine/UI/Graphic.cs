// Stand-in for UnityEngine.UI's Graphic, Text, Image and RawImage (Unity is not available here): nothing is drawn; they
// hold their values, CrossFadeAlpha really fades color.a over time, and raycastTarget graphics are what the pointer hits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		static readonly List<Graphic> fading = new List<Graphic>();
		[NonSerialized] float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
		[NonSerialized] bool fadeUnscaled;
		[NonSerialized] int fadeStartFrame;

		internal Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

		// Fades color.a to alpha over the duration, from the next frame on; like Unity's tween it ends at once on an
		// inactive object and stops where it is if the object is deactivated.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fading.Remove(this);
			if (duration <= 0 || !gameObject.activeInHierarchy)
			{
				color.a = alpha;
				return;
			}
			fadeFrom = color.a; fadeTo = alpha;
			fadeDuration = duration; fadeElapsed = 0;
			fadeUnscaled = ignoreTimeScale;
			fadeStartFrame = Time.frameCount;
			fading.Add(this);
		}

		// Called once per frame by the engine loop: advances the running fades.
		internal static void StepAll()
		{
			foreach (Graphic g in fading.ToList())
			{
				if (g == null || !g.gameObject.activeInHierarchy) { fading.Remove(g); continue; }
				if (g.fadeStartFrame == Time.frameCount) continue;
				g.fadeElapsed += g.fadeUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
				float t = Mathf.Clamp01(g.fadeElapsed / g.fadeDuration);
				g.color.a = Mathf.Lerp(g.fadeFrom, g.fadeTo, t);
				if (t >= 1) fading.Remove(g);
			}
		}
	}

	public class Text : Graphic
	{
		string content = "";
		public string text { get { return content; } set { content = value ?? ""; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}
}
