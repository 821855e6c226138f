// Stand-in for UnityEngine's Collider, SphereCollider and BoxCollider (Unity is not available here): a sphere or an
// oriented box placed in the world by the Transform (position, rotation, lossyScale), tested exactly by Physics.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		bool isEnabled = true;
		[NonSerialized] internal bool seen;
		[NonSerialized] internal Bounds lastBounds;

		protected Collider() { Physics.Register(this); }

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Bounds bounds { get { return Shape().Bounds(); } }

		// Tests the ray against this collider only (any layer), as Unity's Collider.Raycast.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!IsLive) return false;
			return Physics.Cast(this, Shape(), ray.origin, ray.direction, 0f, maxDistance, false, out hitInfo);
		}

		internal bool IsLive { get { return !destroyed && go != null && !go.destroyed && !go.isAsset && isEnabled && go.activeInHierarchy; } }
		internal abstract Shape Shape();
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape Shape()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			float k = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			return UnityEngine.Shape.Sphere(t.TransformPoint(center), Math.Abs(radius) * k);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Shape Shape()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			var half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			return UnityEngine.Shape.Box(t.TransformPoint(center), t.rotation, half);
		}
	}

	// A collider's solid in world space: a sphere (center, radius) or an oriented box (center, unit axes, half sizes).
	internal struct Shape
	{
		public bool box;
		public Vector3 center;
		public float radius;
		public Vector3 ax, ay, az, half;

		public static Shape Sphere(Vector3 c, float r) { return new Shape { center = c, radius = r }; }
		public static Shape Box(Vector3 c, Quaternion q, Vector3 h)
		{
			return new Shape { box = true, center = c, ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward, half = h };
		}

		public Bounds Bounds()
		{
			if (!box) return new Bounds(center, Vector3.one * (2f * radius));
			var e = new Vector3(
				Math.Abs(ax.x) * half.x + Math.Abs(ay.x) * half.y + Math.Abs(az.x) * half.z,
				Math.Abs(ax.y) * half.x + Math.Abs(ay.y) * half.y + Math.Abs(az.y) * half.z,
				Math.Abs(ax.z) * half.x + Math.Abs(ay.z) * half.y + Math.Abs(az.z) * half.z);
			return new Bounds(center, e * 2f);
		}

		Vector3 ToLocal(Vector3 v) { return new Vector3(Vector3.Dot(v, ax), Vector3.Dot(v, ay), Vector3.Dot(v, az)); }

		// The point of the solid nearest to p (p itself when inside).
		public Vector3 Closest(Vector3 p)
		{
			Vector3 v = p - center;
			if (!box)
			{
				float m = v.magnitude;
				return m <= radius ? p : center + v * (radius / m);
			}
			Vector3 l = ToLocal(v);
			return center + ax * Math.Clamp(l.x, -half.x, half.x) + ay * Math.Clamp(l.y, -half.y, half.y) + az * Math.Clamp(l.z, -half.z, half.z);
		}

		public bool Contains(Vector3 p, float within) { return (Closest(p) - p).sqrMagnitude <= within * within; }

		// A sphere of radius r (0: a ray) swept from o along the unit direction d against the solid grown by r.
		// 0 = missed, 1 = met at distance t with outward normal n, 2 = already overlapping at o.
		public int Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			Vector3 oc = o - center;
			if (!box)
			{
				float R = radius + r;
				if (R <= 0f) return 0;
				float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - R * R;
				if (c <= 0f) return 2;
				float disc = b * b - c;
				if (disc < 0f || b > 0f) return 0;
				t = -b - (float)Math.Sqrt(disc);
				n = (oc + d * t) / R;
				return 1;
			}
			Vector3 lv = ToLocal(oc), dv = ToLocal(d);
			float[] lo = { lv.x, lv.y, lv.z }, ld = { dv.x, dv.y, dv.z }, he = { half.x, half.y, half.z };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int face = 0;
			float faceSign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float p = lo[i], q = ld[i], e = he[i] + r;
				if (Math.Abs(q) < 1e-9f)
				{
					if (Math.Abs(p) > e) return 0;
					continue;
				}
				float t1 = (-e - p) / q, t2 = (e - p) / q;
				float sign = -1f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1f; }
				if (t1 > tmin) { tmin = t1; face = i; faceSign = sign; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return 0;
			}
			if (tmax < 0f) return 0;
			if (tmin <= 0f) return 2;
			t = tmin;
			n = (face == 0 ? ax : face == 1 ? ay : az) * faceSign;
			return 1;
		}

		public bool Overlaps(Shape o)
		{
			if (!box && !o.box) return (center - o.center).sqrMagnitude <= (radius + o.radius) * (radius + o.radius);
			if (!box) return o.Contains(center, radius);
			if (!o.box) return Contains(o.center, o.radius);
			// Two oriented boxes: separating axis test on the 15 candidate axes.
			Vector3[] a = { ax, ay, az }, b = { o.ax, o.ay, o.az };
			Vector3 dist = o.center - center;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? a[i] : i < 6 ? b[i - 3] : Vector3.Cross(a[(i - 6) / 3], b[(i - 6) % 3]);
				if (l.sqrMagnitude < 1e-10f) continue;
				float ra = half.x * Math.Abs(Vector3.Dot(ax, l)) + half.y * Math.Abs(Vector3.Dot(ay, l)) + half.z * Math.Abs(Vector3.Dot(az, l));
				float rb = o.half.x * Math.Abs(Vector3.Dot(o.ax, l)) + o.half.y * Math.Abs(Vector3.Dot(o.ay, l)) + o.half.z * Math.Abs(Vector3.Dot(o.az, l));
				if (Math.Abs(Vector3.Dot(dist, l)) > ra + rb) return false;
			}
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	// What OnCollisionEnter receives: the other collider, its object, and where they touch.
	public class Collision
	{
		public Collider collider { get; }
		public ContactPoint[] contacts { get; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }

		internal Collision(Collider other, ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
	}
}
