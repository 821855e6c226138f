/*
 * Pins this object to a fixed viewport coordinate of a camera each frame, also in edit mode,
 * keeping its depth and optionally only one axis. It falls back to the main camera and does
 * nothing if neither exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraArcher : MonoBehaviour {

	public Camera camera;

	public bool horizontal;
	public float horizontalValue;

	public bool vertical;
	public float verticalValue;

	void Update () {
		Camera c = camera;
		if(c == null){
			c = Camera.main;
		}
		if(c == null){
			return;
		}
		var projected = c.WorldToViewportPoint(transform.position);
		// Viewport values run 0 to 1, e.g. horizontalValue 0.5 centres the object horizontally;
		// the object's current depth is kept.
		projected = c.ViewportToWorldPoint(new Vector3(
			horizontalValue, verticalValue, projected.z
		));
		// A disabled axis keeps the object's own world coordinate.
		if(horizontal == false){
			projected.x = transform.position.x;
		}
		if(vertical == false){
			projected.y = transform.position.y;
		}
		transform.position = projected;
	}

	void OnDrawGizmos(){
		Gizmos.DrawLine(transform.position + new Vector3(1f, 0, 0), transform.position - new Vector3(1f, 0, 0));
		Gizmos.DrawLine(transform.position + new Vector3(0, 1f, 0), transform.position - new Vector3(0f, 1f, 0));
		Gizmos.DrawLine(transform.position + new Vector3(0, 0, 1f), transform.position - new Vector3(0f, 0, 1f));
	}
}
