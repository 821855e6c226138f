/*
 * Finds the point on a mesh closest to a given point by testing every triangle in turn. Vertex and
 * index arrays are copied once in the constructor, so later changes to the mesh are not seen.
 */
using UnityEngine;

// Finds the point of a mesh's surface closest to a point (both in the mesh's space).
public class BaryCentricDistance {
	public struct Result {
		public int triangle;
		public Vector3 closestPoint;
	}

	Vector3[] vertices;
	int[] triangles;

	public BaryCentricDistance(Mesh mesh){
		vertices = mesh.vertices;
		triangles = mesh.triangles;
	}

	public Result GetClosestTriangleAndPoint(Vector3 point){
		var result = new Result();
		var best = float.MaxValue;
		// With no triangles the loop never runs, and the result is triangle 0 at the zero vector.
		for (int i = 0; i < triangles.Length / 3; i++) {
			var closest = closestPointOnTriangle(point, vertices[triangles[i * 3]], vertices[triangles[i * 3 + 1]], vertices[triangles[i * 3 + 2]]);
			var distance = (closest - point).sqrMagnitude;
			if (distance < best) {
				best = distance;
				result.triangle = i;
				result.closestPoint = closest;
			}
		}
		return result;
	}

	// By the barycentric regions of the triangle (vertex, edge or face).
	static Vector3 closestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c){
		Vector3 ab = b - a, ac = c - a, ap = p - a;
		float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
		// p lies behind both edges leaving a, so vertex a is closest.
		if (d1 <= 0 && d2 <= 0)
			return a;
		Vector3 bp = p - b;
		float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
		if (d3 >= 0 && d4 <= d3)
			return b;
		float vc = d1 * d4 - d3 * d2;
		if (vc <= 0 && d1 >= 0 && d3 <= 0)
			return a + ab * (d1 / (d1 - d3));
		Vector3 cp = p - c;
		float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
		if (d6 >= 0 && d5 <= d6)
			return c;
		float vb = d5 * d2 - d1 * d6;
		if (vb <= 0 && d2 >= 0 && d6 <= 0)
			return a + ac * (d2 / (d2 - d6));
		float va = d3 * d6 - d5 * d4;
		if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0)
			return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
		// p projects inside the face: va, vb and vc are unnormalised barycentric weights, and vb
		// and vc scale the edges toward b and c.
		float denom = 1 / (va + vb + vc);
		return a + ab * (vb * denom) + ac * (vc * denom);
	}
}
