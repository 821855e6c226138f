/*
 * Spawns a random cluster of rubbish pieces around one random point on the planet, and ends the
 * crisis, adding its score, once every piece has been destroyed. Count and spread come from
 * getLearningLerp between the min and max fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class Littering : MonoBehaviour {
	public CrisisData data;
	public LitteringRubbish[] rubbishSources;
	public List<LitteringRubbish> rubbishList;
	public float minNumber = 4;
	public float maxNumber = 8;
	public float minRadius = 15;
	public float maxRadius = 25;

	void Start() {
		rubbishList = new List<LitteringRubbish>();
		var number = GameController.instance.getLearningLerp(minNumber, maxNumber);
		var radius = GameController.instance.getLearningLerp(minRadius, maxRadius);
		// Turns the arc length radius into degrees: on a planet of radius 50 (circumference about
		// 314), a radius of 20 gives about 23 degrees.
		var scatterAngle = radius / (GameController.instance.planet.radius * Mathf.PI * 2) * 360;
		var normal = Random.onUnitSphere;
		transform.up = normal;
		transform.position = normal * GameController.instance.planet.radius;
		for (var i = 0; i < number; i++) {
			var rubbish = Instantiate(rubbishSources[Random.Range(0, rubbishSources.Length)]);
			var rot = Quaternion.FromToRotation(Vector3.up, normal) * Quaternion.Euler(Random.Range(-scatterAngle, scatterAngle), Random.Range(0, 360), 0);
			rubbish.transform.parent = transform;
			rubbish.transform.rotation = rot;
			// LitteringRubbish.Start rescales this to planet radius plus 2, so only the direction
			// counts.
			rubbish.transform.position = rot * Vector3.up * (GameController.instance.planet.radius*Mathf.PI*2 - 2);
			rubbishList.Add(rubbish);
		}
		GameController.registerCrisis(this);
	}

	void OnDestroy() {
		GameController.unregisterCrisis(this);
		GameController.instance.score += data.score;
	}

	void Update() {
		var allRubbishRemoved = true;
		foreach (var rubbish in rubbishList) {
			// Destroyed pieces compare equal to null, and an empty list also ends the crisis on
			// the first Update.
			if (rubbish) {
				allRubbishRemoved = false;
				break;
			}
		}
		//Remove crisis if no rubbish found
		if (allRubbishRemoved) {
			Destroy(gameObject);
		}
	}
}
