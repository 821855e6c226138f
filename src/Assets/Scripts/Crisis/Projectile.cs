/*
 * Provides a coroutine that carries the object along an arc over the planet from its current
 * position to endPosition in throwDuration seconds, optionally spinning or facing its travel
 * direction.
 */
using System.Collections;
using UnityEngine;

public class Projectile:MonoBehaviour {
	public enum RotationType {
		None,
		Random,
		Forward
	}
	public RotationType rotationType;
	public float throwHeight = 10;
	public float throwDuration = 2;

	protected virtual IEnumerator doThrow(Vector3 endPosition) {
		var startPosition = transform.position;
		var timePass = 0.0f;
		var randomAxis = Random.rotation * Vector3.forward;
		Vector3 lastPosition;
		while (timePass < throwDuration) {
			lastPosition = transform.position;
			timePass += Time.deltaTime;
			var rotaition = Quaternion.Lerp(Quaternion.LookRotation(startPosition), Quaternion.LookRotation(endPosition), timePass / throwDuration);
			// Radius blends from start to end plus a sine bump: halfway through, with throwHeight
			// 10, it sits 10 units higher.
			transform.position = rotaition * Vector3.forward * (Mathf.Lerp(startPosition.magnitude, endPosition.magnitude, timePass / throwDuration) + Mathf.Sin(Mathf.PI * timePass / throwDuration) * throwHeight);
			if (rotationType == RotationType.Random) {
				transform.rotation = Quaternion.AngleAxis(Time.deltaTime * 360, randomAxis) * transform.rotation;
			}
			else if (rotationType == RotationType.Forward) {
				// Faces the motion, with up taken as the midpoint of the two positions, pointing
				// away from the planet centre.
				transform.rotation = Quaternion.LookRotation(transform.position - lastPosition, (transform.position + lastPosition) / 2);
			}
			yield return null;
		}
	}
}
