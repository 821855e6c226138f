/*
 * Snaps this object to the nearest surface point of the skinned mesh of a parent CountryBallBase
 * and parents it to a bone there so it follows the animation. Without such a parent the component
 * removes itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StickToSkinnedMesh : MonoBehaviour {

	private BaryCentricDistance.Result result;
	private SkinnedMeshRenderer renderer;
	private Vector3[] test;
	/// <summary>
	/// Shared by all instances as scratch space for baking, and cleared after each use.
	/// </summary>
	public static Mesh mesh;
	// Use this for initialization
	void Start ()
	{
		CountryBallBase main = GetComponentInParent<CountryBallBase>();
		if (main == null) {
			Destroy (this);
			return;
		}
		StartCoroutine ("doThing");
	}

	IEnumerator doThing ()
	{
		// Waits one frame before baking.
		yield return null;
		var main = GetComponentInParent<CountryBallBase> ();
		renderer = main.renderer;
		if (mesh == null) {
			mesh = new Mesh ();
		}
		renderer.BakeMesh (mesh);
		var finder = new BaryCentricDistance (mesh);
		result = finder.GetClosestTriangleAndPoint (renderer.transform.InverseTransformPoint (transform.position));
		// The first vertex of the closest triangle decides which bone to follow.
		var index = mesh.triangles [result.triangle * 3];
		transform.position = renderer.transform.TransformPoint (result.closestPoint);
		test = mesh.vertices;
		// Only that vertex's strongest bone weight, boneIndex0, is used.
		transform.parent = renderer.bones [main.renderer.sharedMesh.boneWeights [index].boneIndex0];
		mesh.Clear ();
	}
}
