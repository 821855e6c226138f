// Stand-in for UnityEngine's AudioClip and AudioSource (Unity is not available here): nothing is heard; a source plays
// its clip for the clip's length (its clock moves with unscaled time times pitch, as audio ignores timeScale), then
// stops or, when looping, wraps.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Unity reads the length from the sound data; here it is set where the clip is made (a blank clip lasts 1 s).
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;
		[NonSerialized] float clock;
		[NonSerialized] int lastSeenFrame = -1;
		[NonSerialized] int touchFrame = -1;

		public bool isPlaying { get { return playing; } }
		public float time
		{
			get { return clock; }
			set { clock = clip == null ? 0 : Mathf.Clamp(value, 0, Math.Max(clip.length - 1e-4f, 0)); }
		}

		// A null clip plays nothing (and does not throw).
		public void Play()
		{
			touchFrame = Time.frameCount;
			clock = 0;
			playing = clip != null && clip.length > 0;
		}
		public void Stop() { touchFrame = Time.frameCount; playing = false; clock = 0; }

		void Step(float dt)
		{
			int frame = Time.frameCount;
			if (lastSeenFrame != frame - 1 && touchFrame <= lastSeenFrame)
			{
				// Newly enabled and not touched since: a disabled source went quiet; playOnAwake starts it again.
				playing = false; clock = 0;
				if (playOnAwake) Play();
			}
			lastSeenFrame = frame;
			if (!playing) return;
			if (clip == null) { playing = false; clock = 0; return; }
			float len = clip.length;
			clock += dt * Math.Abs(pitch);
			if (clock < len - 1e-4f) return;
			if (loop && len > 0) clock %= len;
			else { playing = false; clock = 0; }
		}

		// Called once per frame by the engine loop.
		internal static void StepAll()
		{
			foreach (AudioSource s in EngineLoop.Live<AudioSource>())
				if (s.enabled && s != null) s.Step(Time.unscaledDeltaTime);
		}
	}
}
