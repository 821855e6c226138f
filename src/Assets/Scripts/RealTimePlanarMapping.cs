/*
 * Projects a rotated, offset plane onto a private copy of the mesh every frame and writes the
 * projected coordinates as UVs. A gizmo outlines the plane.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class RealTimePlanarMapping : MonoBehaviour {
	public Vector3 rotation;
	public Vector3 offset;
	public Mesh originalMesh;
	public Vector2 mappingSize = Vector2.one;
	Mesh mesh;

	// Use this for initialization
	void Start() {
		MeshFilter mf = GetComponent<MeshFilter>();

		if(originalMesh == null) {
			originalMesh = mf.sharedMesh;
		}
		// Cloning leaves the assigned or shared source mesh untouched, and MarkDynamic suits the
		// UV writes made every frame.
		mesh = Instantiate<Mesh>(originalMesh);
		mf.sharedMesh = mesh;
		mesh.MarkDynamic();
	}
	void LateUpdate() {
		Vector3[] vertices = mesh.vertices;
		Vector2[] uvs = mesh.uv;

		Quaternion matrix = Quaternion.Inverse(Quaternion.Euler(rotation));

		for(int i = 0; i < vertices.Length; i++) {
			Vector3 v = matrix * (vertices[i] - offset);
			// Vertices are in mesh space. A vertex at the plane's center maps to UV (0.5, 0.5);
			// with a mappingSize of 2, a local x of 1 maps to u = 1.
			uvs[i] = new Vector2(v.x / mappingSize.x + 0.5f, v.y / mappingSize.y + 0.5f);
		}
		mesh.uv = uvs;
	}
	void OnDrawGizmosSelected() {
		Vector3 center = transform.TransformPoint(offset);
		Vector3 lb = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(-mappingSize.x/2, -mappingSize.y/2, 0));
		Vector3 rb = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(+mappingSize.x/2, -mappingSize.y/2, 0));
		Vector3 rt = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(+mappingSize.x/2, +mappingSize.y/2, 0));
		Vector3 lt = transform.TransformPoint(offset + Quaternion.Euler(rotation) * new Vector3(-mappingSize.x/2, +mappingSize.y/2, 0));

		Gizmos.DrawLine(lb, rb);
		Gizmos.DrawLine(rb, rt);
		Gizmos.DrawLine(rt, lt);
		Gizmos.DrawLine(lt, lb);
	}
}
