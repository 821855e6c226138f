// Stand-in for UnityEngine.Physics (Unity is not available here): ray, sphere-sweep and overlap queries against the
// enabled colliders of live active objects, filtered by layer mask; once a frame, colliders that newly touch while at
// least one of them moved get OnCollisionEnter on both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Ray, sweep and overlap queries test every registered collider's shape in turn. Step sorts
	/// bounds by min x to find candidate pairs before the exact overlap test. Unlike Unity's
	/// simulation, Step never moves a collider, so overlapping objects are not pushed apart.
	/// </summary>
	public static class Physics
	{
		const int DefaultLayers = ~(1 << 2); // every layer but "Ignore Raycast"
		const int AllLayers = ~0;
		static readonly List<Collider> colliders = new List<Collider>();
		static HashSet<long> touching = new HashSet<long>();
		internal static void Reset() { touching.Clear(); } // pairs of instance ids, which a reset hands out again

		internal static void Register(Collider c) { colliders.Add(c); }

		static bool Eligible(Collider c, int mask) { return c.IsLive && (mask & (1 << c.gameObject.layer)) != 0; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultLayers)
		{
			return Nearest(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultLayers)
		{
			return Nearest(origin, direction.normalized, radius, maxDistance, layerMask, out hitInfo);
		}

		// Every collider the sweep meets, unsorted; those overlapping at the start come with distance 0 and point zero.
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultLayers)
		{
			var hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits.ToArray();
			foreach (Collider c in colliders)
				if (Eligible(c, layerMask) && Cast(c, c.Shape(), origin, d, radius, maxDistance, true, out RaycastHit hit)) hits.Add(hit);
			return hits.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider>();
			foreach (Collider c in colliders)
				if (Eligible(c, layerMask) && c.Shape().Contains(position, radius)) found.Add(c);
			return found.ToArray();
		}

		static bool Nearest(Vector3 origin, Vector3 dir, float radius, float maxDistance, int mask, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			if (dir == Vector3.zero) return false;
			bool any = false;
			foreach (Collider c in colliders)
			{
				if (!Eligible(c, mask) || !Cast(c, c.Shape(), origin, dir, radius, maxDistance, false, out RaycastHit hit)) continue;
				if (!any || hit.distance < hitInfo.distance) hitInfo = hit;
				any = true;
			}
			return any;
		}

		// One collider against a ray (radius 0) or a swept sphere. A start inside the shape counts only when asked.
		internal static bool Cast(Collider c, Shape s, Vector3 origin, Vector3 dir, float radius, float maxDistance, bool startInside, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			dir = dir.normalized;
			int met = s.Sweep(origin, dir, radius, out float t, out Vector3 n);
			if (met == 2)
			{
				if (!startInside) return false;
				hit = new RaycastHit { point = Vector3.zero, normal = -dir, distance = 0f, collider = c };
				return true;
			}
			if (met == 0 || t > maxDistance) return false;
			Vector3 at = origin + dir * t;
			hit = new RaycastHit { point = radius > 0f ? s.Closest(at) : at, normal = n, distance = t, collider = c };
			return true;
		}

		struct Entry
		{
			public Collider c;
			public Shape s;
			public Bounds b;
			public bool moved;
		}

		/// <summary>
		/// Only OnCollisionEnter is sent here. Unity also sends OnCollisionStay while a pair keeps
		/// touching and OnCollisionExit when it parts, which this stub never does.
		/// </summary>
		internal static void Step()
		{
			colliders.RemoveAll(c => c.destroyed || c.go != null && (c.go.destroyed || c.go.isAsset));
			var list = new List<Entry>();
			foreach (Collider c in colliders)
			{
				if (!c.IsLive) continue;
				Shape s = c.Shape();
				Bounds b = s.Bounds();
				bool moved = c.seen && (b.center != c.lastBounds.center || b.extents != c.lastBounds.extents);
				c.seen = true;
				c.lastBounds = b;
				list.Add(new Entry { c = c, s = s, b = b, moved = moved });
			}
			list.Sort((p, q) => p.b.min.x.CompareTo(q.b.min.x));

			var now = new HashSet<long>();
			var enters = new List<(Entry a, Entry b, Vector3 point)>();
			for (int i = 0; i < list.Count; i++)
			{
				Entry e = list[i];
				Vector3 max = e.b.max, min = e.b.min;
				for (int j = i + 1; j < list.Count && list[j].b.min.x <= max.x; j++)
				{
					Entry f = list[j];
					Vector3 fmin = f.b.min, fmax = f.b.max;
					if (fmin.y > max.y || fmax.y < min.y || fmin.z > max.z || fmax.z < min.z) continue;
					if (e.c.go == f.c.go || !e.s.Overlaps(f.s)) continue;
					int ia = e.c.GetInstanceID(), ib = f.c.GetInstanceID();
					long key = ia < ib ? (long)ia << 32 | (uint)ib : (long)ib << 32 | (uint)ia;
					now.Add(key);
					if ((e.moved || f.moved) && !touching.Contains(key))
						enters.Add((e, f, (e.s.Closest(f.s.center) + f.s.Closest(e.s.center)) * 0.5f));
				}
			}
			touching = now;

			foreach (var (a, b, point) in enters)
			{
				Send(a.c, b.c, point, (a.s.center - b.s.center).normalized);
				Send(b.c, a.c, point, (b.s.center - a.s.center).normalized);
			}
		}

		// SendMessage("OnCollisionEnter") on the object of `self`, telling it about `other`.
		static void Send(Collider self, Collider other, Vector3 point, Vector3 normal)
		{
			GameObject go = self.gameObject;
			if (self.destroyed || go.destroyed) return;
			bool wanted = false;
			foreach (Component comp in go.components)
				if (comp is MonoBehaviour m && m.HasMessage("OnCollisionEnter")) wanted = true;
			if (!wanted) return;
			var contact = new ContactPoint { point = point, normal = normal };
			go.SendMessage("OnCollisionEnter", new Collision(other, new[] { contact }));
		}
	}
}
