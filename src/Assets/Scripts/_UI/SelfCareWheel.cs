/*
 * Turns this object like a wheel rolling along with a reference point: each frame, the distance
 * the point moved becomes a rotation about the local x axis. With no reference point, its own
 * ground contact point is used.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelfCareWheel : MonoBehaviour {
	public Transform referencePoint;
	private Vector3 lastTouchPoint;
	public float radius = 1f;
	public Vector3 axis = Vector3.right;
	private int test;

	// Use this for initialization
	void OnEnable(){
		reset();
	}

	public void reset(){
		// The contact point starts directly below the centre, one radius down.
		lastTouchPoint = transform.position + Vector3.down * radius;
	}

	// Update is called once per frame
	void LateUpdate () {
		// The direction in which forward motion rolls the wheel positively: its world axis crossed
		// with down.
		Vector3 parallel = Vector3.Cross(transform.parent.rotation * axis, Vector3.down);
		Vector3 point = (!referencePoint) ? transform.position + Vector3.down * radius : referencePoint.position;
		float sign = Mathf.Sign(Vector3.Dot(point - lastTouchPoint, parallel));
		// Arc length to degrees: distance / (pi * radius) * 180, e.g. moving pi * radius turns the
		// wheel 180 degrees, signed by direction along parallel.
		transform.localRotation = Quaternion.Euler(Vector3.Distance(point, lastTouchPoint) / Mathf.PI / radius * 180f * sign, 0, 0) * transform.localRotation;
		if(test != Time.frameCount){
			test = Time.frameCount;
		}
		lastTouchPoint = point;
	}

	void OnDrawGizmosSelected(){
		Gizmos.DrawWireSphere(transform.position + Vector3.down * radius, Mathf.Max(0.1f, 0.1f * radius));
		Gizmos.DrawWireSphere(transform.position, radius);
		Gizmos.DrawLine(transform.position, transform.position + transform.parent.rotation * axis * radius);
		Gizmos.color = Color.red;
		Vector3 parallel = Vector3.Cross(transform.parent.rotation * axis, Vector3.down);
		Gizmos.DrawLine(transform.position, transform.position + parallel);
	}
}
