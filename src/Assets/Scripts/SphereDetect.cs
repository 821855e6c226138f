using UnityEngine;

public static class SphereDetect {
	// A ray against a sphere: hit.origin is the first point on its surface, hit.direction the surface normal there.
	public static bool raycast(Ray ray, Vector3 center, float radius, out Ray hit){
		hit = new Ray();
		var offset = ray.origin - center;
		var b = Vector3.Dot(offset, ray.direction);
		var c = offset.sqrMagnitude - radius * radius;
		var d = b * b - c;
		if (d < 0)
			return false;
		var distance = -b - Mathf.Sqrt(d);
		if (distance < 0)
			distance = -b + Mathf.Sqrt(d);
		if (distance < 0)
			return false;
		var point = ray.GetPoint(distance);
		hit = new Ray(point, point - center);
		return true;
	}
}
