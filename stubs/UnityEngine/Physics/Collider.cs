// Stand-in for UnityEngine's Collider and SphereCollider (Unity is not available here): a sphere placed in the world by
// the Transform (position, rotation, lossyScale), tested exactly by Physics.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[NonSerialized] internal bool seen;
		[NonSerialized] internal Bounds lastBounds;

		protected Collider() { Physics.Register(this); }

		public Bounds bounds { get { return Shape().Bounds(); } }

		// Tests the ray against this collider only (any layer), as Unity's Collider.Raycast.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!IsLive) return false;
			return Physics.Cast(this, Shape(), ray.origin, ray.direction, 0f, maxDistance, false, out hitInfo);
		}

		internal bool IsLive { get { return !destroyed && go != null && !go.destroyed && !go.isAsset && go.activeInHierarchy; } }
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

	// A collider's solid in world space: a sphere (center, radius).
	internal struct Shape
	{
		public Vector3 center;
		public float radius;

		public static Shape Sphere(Vector3 c, float r) { return new Shape { center = c, radius = r }; }

		public Bounds Bounds()
		{
			return new Bounds(center, Vector3.one * (2f * radius));
		}

		// The point of the solid nearest to p (p itself when inside).
		public Vector3 Closest(Vector3 p)
		{
			Vector3 v = p - center;
			float m = v.magnitude;
			return m <= radius ? p : center + v * (radius / m);
		}

		public bool Contains(Vector3 p, float within) { return (Closest(p) - p).sqrMagnitude <= within * within; }

		// A sphere of radius r (0: a ray) swept from o along the unit direction d against the solid grown by r.
		// 0 = missed, 1 = met at distance t with outward normal n, 2 = already overlapping at o.
		public int Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 n)
		{
			t = 0f; n = Vector3.zero;
			Vector3 oc = o - center;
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

		public bool Overlaps(Shape o)
		{
			return (center - o.center).sqrMagnitude <= (radius + o.radius) * (radius + o.radius);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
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
		/// <summary>
		/// This stub always gives the collider's object; Unity gives the object of the other
		/// collider's Rigidbody when it has one.
		/// </summary>
		public GameObject gameObject { get { return collider.gameObject; } }

		internal Collision(Collider other, ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
	}
}
