// Stand-in for UnityEngine's ParticleSystem (Unity is not available here): the particles are a plain list that Emit
// and SetParticles fill (in the system's local space); they move by their velocity, age with scaled time and are
// removed at the end of their life. A playing system emits at its rate for its duration (again and again when
// looping). The modules are structs that write through to the system, as in Unity. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			bool two;
			public float constantMin, constantMax;

			public MinMaxCurve(float constant) { two = false; constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { two = true; constantMin = min; constantMax = max; }
			public float constant { get { return constantMax; } set { constantMax = value; two = false; } }
			// At a random "time" between the two constants, or the constant.
			public float Evaluate(float time) { return two ? Mathf.Lerp(constantMin, constantMax, time) : constantMax; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public Vector3 rotation3D;
			public Color32 startColor;
			public float startSize;
			public float startLifetime;
			public float remainingLifetime;
		}

		// Values left unset take the system's own start values, as in Unity.
		public struct EmitParams
		{
			Vector3 pos, vel, rot;
			float size;
			bool hasPos, hasVel, hasRot, hasSize;

			public Vector3 position { get { return pos; } set { pos = value; hasPos = true; } }
			public Vector3 velocity { get { return vel; } set { vel = value; hasVel = true; } }
			public Vector3 rotation3D { get { return rot; } set { rot = value; hasRot = true; } }
			public float startSize { get { return size; } set { size = value; hasSize = true; } }

			internal Particle Apply(Particle p)
			{
				if (hasPos) p.position = pos;
				if (hasVel) p.velocity = vel;
				if (hasRot) p.rotation3D = rot;
				if (hasSize) p.startSize = size;
				return p;
			}
		}

		public struct MainModule
		{
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
			public MinMaxCurve startLifetime { get { return ps.startLifetimeCurve; } set { ps.startLifetimeCurve = value; } }
			public MinMaxCurve startSpeed { get { return ps.startSpeedCurve; } set { ps.startSpeedCurve = value; } }
			public MinMaxCurve startSize { get { return ps.startSizeCurve; } set { ps.startSizeCurve = value; } }
			public MinMaxCurve startRotationX { get { return ps.startRotation[0]; } set { ps.startRotation[0] = value; } }
			public MinMaxCurve startRotationY { get { return ps.startRotation[1]; } set { ps.startRotation[1] = value; } }
			public MinMaxCurve startRotationZ { get { return ps.startRotation[2]; } set { ps.startRotation[2] = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
		}

		public struct ShapeModule
		{
			readonly ParticleSystem ps;
			internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
			public float radius { get { return ps.shapeRadius; } set { ps.shapeRadius = value; } }
		}

		// Set-up values (copied with the object), as a scene file holds them; Unity's defaults.
		float duration = 5f;
		bool looping = true;
		bool playOnAwake = true;
		MinMaxCurve startLifetimeCurve = 5f, startSpeedCurve = 5f, startSizeCurve = 1f;
		MinMaxGradient startColorGradient = Color.white;
		MinMaxCurve[] startRotation = new MinMaxCurve[3];
		int maxCount = 1000;
		bool emissionEnabled = true;
		MinMaxCurve rate = 10f;
		float shapeRadius = 1f;

		// Run-time state.
		[NonSerialized] readonly List<Particle> particles = new List<Particle>();
		[NonSerialized] bool playing, emitting;
		[NonSerialized] float clock, toEmit;
		[NonSerialized] int lastSeenFrame = -1, touchFrame = -1;
		/// <summary>
		/// All systems share one generator with the fixed seed 7, so each run gives the same
		/// particles. Unity gives each system its own seed, which by default is picked anew on each
		/// play.
		/// </summary>
		static System.Random rng = new System.Random(7);
		internal static void ResetRandom() { rng = new System.Random(7); }

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public int maxParticles { get { return maxCount; } set { maxCount = value; } }
		public Color startColor { get { return startColorGradient.color; } set { startColorGradient = value; } }

		public bool isPlaying { get { return playing; } }
		public bool isEmitting { get { return emitting; } }
		public int particleCount { get { return particles.Count; } }

		/// <summary>
		/// Play, Stop and Clear act on this system alone here. In Unity, each also acts on the
		/// particle systems of child objects by default.
		/// </summary>
		public void Play()
		{
			touchFrame = Time.frameCount;
			if (!playing || !emitting) { clock = 0; toEmit = 0; }
			playing = emitting = true;
		}
		// Stops emitting; the particles alive live on (Unity's default StopEmitting). isPlaying turns false when they are gone.
		public void Stop()
		{
			touchFrame = Time.frameCount;
			emitting = false;
			if (particles.Count == 0) playing = false;
		}
		public void Clear() { particles.Clear(); }

		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < maxCount; i++) particles.Add(NewParticle());
		}
		public void Emit(EmitParams emitParams, int count)
		{
			for (int i = 0; i < count && particles.Count < maxCount; i++) particles.Add(emitParams.Apply(NewParticle()));
		}

		public int GetParticles(Particle[] buffer)
		{
			if (buffer == null) throw new ArgumentNullException(nameof(buffer));
			int n = Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}
		public void SetParticles(Particle[] buffer, int size)
		{
			if (buffer == null) throw new ArgumentNullException(nameof(buffer));
			particles.Clear();
			for (int i = 0; i < Math.Min(Math.Min(size, buffer.Length), maxCount); i++) particles.Add(buffer[i]);
		}

		float Rand() { return (float)rng.NextDouble(); }

		/// <summary>
		/// The shape is always spherical here. The direction points anywhere (a random point in a
		/// cube, normalized, or straight up when that point is nearly at the centre). The start
		/// point lies along that direction at a random fraction of shapeRadius, and the velocity
		/// follows the same direction. Unity's shape module has several shapes and defaults to a
		/// cone.
		/// </summary>
		Particle NewParticle()
		{
			var dir = new Vector3(Rand() * 2 - 1, Rand() * 2 - 1, Rand() * 2 - 1);
			if (dir.sqrMagnitude < 1e-6f) dir = Vector3.up;
			dir = dir.normalized;
			float life = startLifetimeCurve.Evaluate(Rand());
			return new Particle
			{
				position = dir * shapeRadius * Rand(),
				velocity = dir * startSpeedCurve.Evaluate(Rand()),
				rotation3D = new Vector3(startRotation[0].Evaluate(Rand()), startRotation[1].Evaluate(Rand()), startRotation[2].Evaluate(Rand())) * Mathf.Rad2Deg,
				startColor = startColorGradient.color,
				startSize = startSizeCurve.Evaluate(Rand()),
				startLifetime = life,
				remainingLifetime = life,
			};
		}

		void Step(float dt)
		{
			int frame = Time.frameCount;
			if (lastSeenFrame != frame - 1 && touchFrame <= lastSeenFrame && playOnAwake) Play();
			lastSeenFrame = frame;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.remainingLifetime -= dt;
				if (p.remainingLifetime <= 0) { particles.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				particles[i] = p;
			}
			if (emitting)
			{
				clock += dt;
				if (emissionEnabled)
				{
					toEmit += rate.Evaluate(Rand()) * dt;
					int n = (int)toEmit;
					toEmit -= n;
					Emit(n);
				}
				if (clock >= duration)
				{
					if (looping) clock -= duration;
					else emitting = false;
				}
			}
			if (!emitting && particles.Count == 0) playing = false;
		}

		internal static void StepAll()
		{
			foreach (ParticleSystem ps in EngineLoop.Live<ParticleSystem>())
				if (ps != null) ps.Step(Time.deltaTime);
		}
	}
}
