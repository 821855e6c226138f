using UnityEngine;

// Directions on the planet, a sphere centred at the origin.
public static class MathUtil {
	// The direction projected onto the surface's tangent plane at position.
	public static Vector3 direction2Tangent(Vector3 direction, Vector3 position){
		var normal = position.normalized;
		return direction - Vector3.Dot(direction, normal) * normal;
	}

	// Stands on the surface at position (up is the normal) and faces along direction.
	public static Quaternion direction2Rotation(Vector3 direction, Vector3 position){
		return Quaternion.LookRotation(direction2Tangent(direction, position), position.normalized);
	}
}
