/*
 * A rubbish piece that sits just above the planet surface with a random spin and is removed,
 * leaving smoke, by any hit.
 */
using UnityEngine;

public class LitteringRubbish: MonoBehaviour, IHittable {
	public enum Rotation {
		Y,
		XY,
		XYZ
	}

	public Rotation rotation;
	public SphereCollider sphere;

	void Start() {
		transform.position = (GameController.instance.planet.radius + 2)*transform.position.normalized;
		var randomRot = Quaternion.identity;
		switch (rotation) {
			case Rotation.Y:
				randomRot = Quaternion.Euler(0, Random.Range(0.0f, 360.0f), 0);
				break;
			case Rotation.XY:
				randomRot = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), 0);
				break;
			case Rotation.XYZ:
				randomRot = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
				break;
		}
		// Tilts the piece so its local up matches the surface normal, keeping the random spin
		// chosen above.
		transform.rotation = Quaternion.FromToRotation(Vector3.up, transform.position) * randomRot;
	}

	public void damage(DamageData damageData) {
		Destroy(gameObject);
		// Destroy takes effect at frame end, so transform.position is still valid for the smoke.
		Instantiate(Resources.Load("Prefabs/Smoke"), transform.position, Quaternion.identity);
	}

	public float getHealthRate() {
		return 1.0f;
	}
}
