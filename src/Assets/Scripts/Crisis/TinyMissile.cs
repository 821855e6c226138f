/*
 * Flies a missile along a curve over a set duration, then spawns a hit effect and damages every
 * hittable within effectiveRadius of the end point before destroying itself.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TinyMissile: MonoBehaviour {
	Vector3 startPosition, controlPosition, endPosition;
	public Object sender;
	public DamageData damage;
	public GameObject hitEffectSource;
	public float depress;
	public TrailRenderer trail;
	public float effectiveRadius = 10;

	public void init(Vector3 startPos, Vector3 controlPos, Vector3 endPos, float duration) {
		transform.position = startPos;
		var pass = 0.0f;
		DOTween.To(() => pass, (pNewValue)=> {
			// Quadratic Bezier: at 0.5 the point is a quarter start, half control and a quarter
			// end.
			transform.position = Vector3.Lerp(Vector3.Lerp(startPos, controlPos, pNewValue), Vector3.Lerp(controlPos, endPos, pNewValue), pNewValue);
			pass = pNewValue;
		}, 1, duration).SetEase(Ease.Linear).OnComplete(() => {
			var effect = Instantiate(hitEffectSource);
			effect.transform.position = effect.transform.up = endPos;
			var colliders = Physics.OverlapSphere(endPos, effectiveRadius);
			var newDamage = damage.clone();
			newDamage.sender = sender;
			if (sender == null) {
				GameController.DoDamageModify(this, newDamage);
			}
			// Several colliders on one target still yield one hit.
			var hits = new HashSet<IHittable>();
			foreach (var collider in colliders) {
				var t = collider.GetComponentInParent<IHittable>();
				if (t != null && hits.Add(t)) {
					t.damage(newDamage);
				}
			}
			Destroy(gameObject);
		});
		// Clears the trail after the jump to startPos so it draws no streak from the old spot.
		trail.Clear();
		trail.enabled = true;
	}
}
