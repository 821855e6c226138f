/*
 * Editor gizmo for a hand marker: a sphere of radius 2 plus two lines, one straight and one
 * slanted, mirrored between right and left hands.
 */
using UnityEngine;

public class VirtualHand : MonoBehaviour {
	public bool isRight;
	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(transform.position, 2);
		float a = 0.4f;
		float b = 3.2f;
		if (isRight)
		{
			// The slanted line runs from five times the offset at the back to the centre at the
			// front.
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(a * 5,0,-b)), transform.TransformPoint(new Vector3(0,0,b)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(-a, 0,-b)), transform.TransformPoint(new Vector3(-a,0,b)));
		}
		else
		{
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(a, 0,-b)), transform.TransformPoint(new Vector3(a,0,b)));
			Gizmos.DrawLine(transform.TransformPoint(new Vector3(-a * 5,0,-b)), transform.TransformPoint(new Vector3(0,0,b)));
		}
	}
}
