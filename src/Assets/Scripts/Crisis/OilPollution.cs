/*
 * Attaches copies of drop and puddle particle systems to the parent country ball and tidies them
 * up when the crisis ends. Each frame LateUpdate aims new puddle particles by the ball's rotation;
 * on destroy the drops vanish at once while the puddle is detached and left to fade.
 */
using UnityEngine;

public class OilPollution: MonoBehaviour {
	public ParticleSystem dropParticles;
	public ParticleSystem puddleParticles;
	public Vector3 angleAdjust;

	private ParticleSystem dropP;
	private ParticleSystem puddleP;

	private Transform countryBall;

	void Start() {
		GameController.registerCrisis(this);
		var countryBall = GetComponentInParent<CountryBallBase>();
		if (GameController.instance && countryBall) {
			if (dropParticles) {
				dropP = Instantiate(dropParticles);
				this.countryBall = countryBall.transform;
				dropP.transform.parent = this.countryBall;
				// The prefab's world position and rotation serve as offsets local to the ball.
				dropP.transform.localPosition = dropParticles.transform.position;
				dropP.transform.localRotation = dropParticles.transform.rotation;
			}
			if (puddleParticles) {
				puddleP = Instantiate(puddleParticles);
				this.countryBall = countryBall.transform;
				puddleP.transform.parent = this.countryBall;
				puddleP.transform.localPosition = puddleParticles.transform.position;
				puddleP.transform.localRotation = puddleParticles.transform.rotation;
			}
		}
	}

	void LateUpdate() {
		if (puddleP) {
			var rotation = countryBall.rotation*Quaternion.Euler(angleAdjust);

			// startRotation takes radians, hence Deg2Rad.
			var angles = rotation.eulerAngles * Mathf.Deg2Rad;
			var main = puddleP.main;
			main.startRotationX = angles.x;
			main.startRotationY = angles.y;
			main.startRotationZ = angles.z;
		}
	}

	void OnDestroy() {
		GameController.unregisterCrisis(this);
		if (dropP) {
			Destroy(dropP.gameObject);
		}
		if (puddleP) {
			puddleP.transform.parent = null;
			puddleP.Stop();
			// Kept alive one second past the longest particle lifetime so already emitted puddles
			// finish.
			Destroy(puddleP.gameObject, puddleP.main.startLifetime.constantMax + 1);
		}
	}
}
