/*
 * Drives a hovering enemy over a spherical planet. On enable it starts a hunt that picks an
 * innocent CountryBall by distance, steers along the planet surface toward it, and damages it at
 * fixed intervals until it is no longer innocent, then pauses and hunts again. Only one behaviour
 * coroutine is tracked in currentCoroutine, so starting a hunt or a shock stops the previous one.
 * Damage lowers the hp of a child RepulsiveObject; electric hits interrupt the hunt with a
 * ten-second shake, and at zero hp goDie spins the body down and replaces it with an effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Alien : MonoBehaviour, IHittable {
	public GameObject suckLight;
	public Texture talkIcon;
	public GameObject[] flashingGameObject;
	public Coroutine currentCoroutine;
	private bool ready2escape;
	public string catchphase;
	public Transform root;
		private Vector3 rootOriPos;
	public Transform vehicle;
	public float speed = 18;
	public CountryData cannotIntoSpace;
	public GameObject dieEffect;
	public AudioClip suckSFX;
	public AudioClip dieSFX;
	/// <summary>
	/// CountryBalls of the cannotIntoSpace country already met; doHunt skips them when choosing a
	/// target, for the life of this object.
	/// </summary>
	private List<CountryBall> badExperience = new List<CountryBall>();
	public DamageData damageShine;

	// Use this for initialization
	void Start () {
		// Captured before Update starts adding its bob offset, so later frames and goDie have the
		// unmoved position to work from.
		rootOriPos = root.transform.localPosition;
		GameController.registerCrisis(this);
		GameController.instance.setHealthUI(transform, 25, false);
		damageShine.sender = this;
	}

	void OnDestroy() {
		GameController.unregisterCrisis(this);
	}

	private void OnEnable() {
		suckLight.SetActive(false);
		GameController.instance.npcSpeak.talk(talkIcon, catchphase);
		doNextAction();
	}

	// Update is called once per frame
	void Update () {
		// Spins the vehicle at 180 degrees per second.
		vehicle.localEulerAngles = new Vector3(0, Time.time*180%360, 0);
		// Bobs the body up and down by one unit around its start position, one full cycle per
		// second.
		root.transform.localPosition = new Vector3(0, Mathf.Sin(Mathf.PI * Time.time * 2), 0) + rootOriPos;
	}

	public void doNextAction() {
		if(currentCoroutine != null) StopCoroutine(currentCoroutine);
		currentCoroutine = StartCoroutine("doHunt");
	}

	IEnumerator goDie() {
		if(currentCoroutine != null) StopCoroutine(currentCoroutine);

		MusicSoundController.playSound(dieSFX);

		suckLight.gameObject.SetActive(false);

		// i rises by deltaTime/2 each frame, so the fall takes about two seconds and makes three
		// full tilted turns while sinking to the local origin.
		for(float i = 0; i < 1; i += Time.deltaTime / 2) {
			root.localPosition = Vector3.Lerp(rootOriPos, new Vector3(0.0f, 0f, 0.0f), i);
			root.localRotation = Quaternion.FromToRotation(Vector3.up, Quaternion.Euler(0.0f, i * 360f * 3, 0.0f) * Quaternion.Euler(0.0f, 0.0f, 30.0f) * Vector3.up);
			yield return null;
		}

		GameObject gg = Instantiate(dieEffect);
		gg.transform.position = transform.position;
		gg.transform.rotation = transform.rotation;

		Destroy(gameObject);
	}
		
	IEnumerator doHunt() {
		yield return null;

		var innocents = new List<object[]>();
		foreach (var ball in CountryBall.getInnocentList()) {
			if(!badExperience.Contains(ball))
				innocents.Add(new object[] {ball, Vector3.Distance(ball.transform.position, transform.position)});
		}
		// Sorts ascending by the stored distance.
		innocents.Sort((x, y) => ((float) x[1]).CompareTo(y[1]));

		// Skips the nearest few when it can. With 10 candidates Range(2, 6) picks index 2 to 5;
		// with 3 it can only pick index 2; with 1 it picks index 0.
		CountryBall target = innocents.Count == 0 ? null : innocents[UnityEngine.Random.Range(Math.Min(2, innocents.Count - 1), Math.Min(6, innocents.Count))][0] as CountryBall;
		int counter = 0;
		float time = 0;

		while(target != null && target.isInnocent()) {
			Quaternion axis = Quaternion.FromToRotation(Vector3.up, transform.position);
			Quaternion oriMainRotation = Quaternion.Inverse(axis) * transform.rotation;
			Quaternion toSubRotation = Quaternion.FromToRotation(Vector3.up, target.transform.position);

			Vector3 toRot = Quaternion.Inverse(axis) * toSubRotation * Vector3.up;
			toRot.y = 0;
			Quaternion toRotation = Quaternion.FromToRotation(Vector3.forward, toRot);

			Vector3 currentPos = (Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(axis * Vector3.up, toSubRotation * Vector3.up), 1f) * transform.position) - transform.position;

			// Turns the up-axis toward the target by at most speed degrees per second, which moves
			// the body around the planet.
			Quaternion currentAxis = Quaternion.RotateTowards(axis, toSubRotation, Time.deltaTime * speed);
			Quaternion currentRand = Quaternion.RotateTowards(oriMainRotation, toRotation, Time.deltaTime * 180);

			transform.rotation = currentAxis * currentRand;

			// Keeps the body on the planet surface at the planet radius.
			transform.position = (currentAxis*Vector3.up)*GameController.instance.planet.radius;

			time += Time.deltaTime;

			// Hits once per 0.25 s of accumulated time; a long frame can give several hits in one
			// pass.
			while (time > 0.25f) {
				time -= 0.25f;

				if(Vector3.Distance(target.transform.position, transform.position) < 1.6f) {
					if(target.getCountry() == cannotIntoSpace) {
						if(!badExperience.Contains(target)) badExperience.Add(target);

						// Clones so the zero damage does not change the shared damageShine.
						var fake_ss = damageShine.clone();
						fake_ss.damage = 0;
						target.damage(fake_ss);
						counter++;
						// Nine such zero-damage hits, about 2.25 s in range, end the chase.
						if(counter > 8) {
							target = null;
						}
					} else {
						target.damage(damageShine);
					}
					
					if(!suckLight.activeSelf) {
						suckLight.SetActive(true);
						MusicSoundController.playSound(suckSFX);
					}
				}
			}

			yield return null;
		}

		yield return new WaitForSeconds(GameController.instance.getLearningLerp(4f, 1f));

		suckLight.SetActive(false);
		doNextAction();
	}

	IEnumerator doShock() {
		float t = 10;

		Quaternion rot = transform.rotation;
		while(t > 0) {
			t -= Time.deltaTime;
			transform.rotation = rot * Quaternion.Euler(0, UnityEngine.Random.Range(-10f, 10f), 0);
			yield return null;
		}
		yield return null;

		doNextAction();
	}
		
	public virtual void damage(DamageData damageData) {
		var repulsiveObj = GetComponentInChildren<RepulsiveObject>();
		// Ignores hits once hp is gone, so goDie is not started again.
		if(!repulsiveObj || repulsiveObj.hp <= 0) return;
		ready2escape = true;

		repulsiveObj.damage(damageData.damage);

		if(damageData.type == DamageData.DamageType.Electric) {
			if(currentCoroutine != null) StopCoroutine(currentCoroutine);
			currentCoroutine = StartCoroutine(doShock());
		}

		foreach(var g in flashingGameObject) FlashEffect.create(g, 0.5f);

		if(repulsiveObj.hp <= 0 ) {
			StartCoroutine("goDie");
		}
	}

	public float getHealthRate() {
		var obj = GetComponentInChildren<RepulsiveObject>();
		if(obj == null) return 0;
		// Current hp over the hp in its data; 0 when no RepulsiveObject child is found.
		return obj.hp/obj.data.hp;
	}
}
