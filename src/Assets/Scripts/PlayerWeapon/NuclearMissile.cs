/*
 * Moves a missile along a circular arc from a computed start point to a target over duration
 * seconds, then spawns an explosion and damages each distinct IHittable within effectiveRadius of
 * the target. init must run first: it derives the start point and arc pivot from the target and
 * the camera axes, and Update reads them every frame. On arrival the component removes itself at
 * once, while the GameObject lives half a second longer so its particles can stop.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class NuclearMissile : MonoBehaviour {
	public GameObject explosionSource;
	public Object sender;

	public DamageData damage;
	
	public float randomAngle = 30f;
	public float arcAngle = 160f;

	public float duration = 3f;

	public float effectiveRadius = 25f;

	public float bounce = 8f;

	private float timer = 0;

	private Vector3 startPosition;
	private Vector3 movementCenter;
	private Vector3 endPosition;

	private Vector3 up;

	public void init(Transform cameraTransform, Vector3 target){
		endPosition = target;
		// Random yaw within ±randomAngle about camera up, combined with half of arcAngle about
		// camera right; both rotations act about world origin, so applying this once to the target
		// gives the pivot and again to the pivot gives the start.
		var endRotation = Quaternion.AngleAxis(Random.Range(-randomAngle, randomAngle), cameraTransform.up) * Quaternion.AngleAxis(arcAngle / 2, cameraTransform.right);
		movementCenter = endRotation * endPosition;
		startPosition = endRotation * movementCenter;

		// Scales the pivot vector toward world origin by 50–75%, which changes the circle's radius
		// and center without moving start or end.
		movementCenter = movementCenter * Random.Range(0.5f, 0.75f);

		transform.position = startPosition;

		up = cameraTransform.up;
	}
	
	private void Update () {
		var radius = Vector3.Distance(startPosition, movementCenter);
		// The sweep is 360 minus the angle between the two offsets, e.g. offsets 100° apart give a
		// 260° sweep about the cross axis.
		var angle = 360 - Vector3.Angle(startPosition - movementCenter, endPosition - movementCenter);
		var cross = Vector3.Cross(endPosition - movementCenter, startPosition - movementCenter);
		// Rotates the start offset around the pivot by the fraction timer/duration of the sweep,
		// so the missile reaches the end when timer equals duration.
		transform.position = Quaternion.AngleAxis(angle * timer / duration, cross) * (startPosition - movementCenter) + movementCenter;
		// Rotating a further 90° gives the circle's tangent, so the missile faces along its path.
		transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(angle * timer / duration + 90, cross) * (startPosition - movementCenter), up);

		timer += Time.deltaTime;

		if(timer > duration){
			var effect = Instantiate(explosionSource);
			// The explosion's up points along its position vector, away from world origin.
			effect.transform.up = effect.transform.position = transform.position;
			GetComponentInChildren<ParticleSystem>().Stop();
			Destroy(gameObject, 0.5f);
			// Only this component is removed, so Update stops after this frame; the damage loop
			// below still runs now.
			Destroy(this);

			// A set so an object with several colliders in range is damaged once.
			var hits = new HashSet<IHittable>();
			foreach(var hit in Physics.OverlapSphere(endPosition, effectiveRadius)){
				var hittable = hit.GetComponentInParent(typeof(IHittable)) as IHittable;
				if(hittable != null && hits.Add(hittable)){
					var finalDamage = damage.clone();
					GameController.DoDamageModify(this, finalDamage);
					// Knockback points from the missile to the collider and has length bounce.
					finalDamage.direction = (hit.transform.position - transform.position).normalized * bounce;

					TempData.current.nukeHitRecord++;
					hittable.damage(finalDamage);
				}
			}
		}
	}

	private void OnDrawGizmosSelected() {
		Gizmos.DrawWireSphere(startPosition, 2);
		Gizmos.DrawWireCube(movementCenter, Vector3.one * 2);
		Gizmos.DrawWireSphere(endPosition, 4);
	}
}
