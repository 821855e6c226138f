/*
 * Starts by turning one random living, non-repulsive country ball into a zombie, then tracks every
 * zombie it creates. Each zombie that disappears adds data.score, and when none remain the crisis
 * grants happiness from its RepulsiveObject and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieApocalypse: MonoBehaviour {
	public CrisisData data;
	public Texture2D zombieLook;
	public AnimationClip transformAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip biteAnimation;
	public List<ZombieBehaviour> patientList;
	public GameObject particleEffect;
	public AudioSource moaningSFX;
	public AudioClip attackSFX;

	void Start() {
		patientList = new List<ZombieBehaviour>();
		CountryBall ball = null;
		var ballList = new List<CountryBall>();
		foreach (var countryBall in CountryBall.list) {
			if (countryBall.hp > 0.0f && countryBall.GetComponent<RepulsiveObject>() == null) {
				ballList.Add(countryBall);
			}
		}
		// With no eligible ball the list stays empty and the first Update ends the crisis.
		if (ballList.Count > 0) {
			ball = ballList[Random.Range(0, ballList.Count)];
		}
		if (ball != null) {
			createZombie(ball);
		}
		moaningSFX.volume = MusicSoundController.soundVolume;
		// Moaning plays only when the sound volume is above zero.
		if (moaningSFX.volume > 0) {
			moaningSFX.Play();
		}
	}

	public void createZombie(CountryBall ball) {
		var zombie = ball.gameObject.AddComponent<ZombieBehaviour>();
		zombie.apocalypse = this;
		ball.updateAnimation();
		patientList.Add(zombie);
		var newEffect = Instantiate(particleEffect);
		newEffect.transform.position = zombie.transform.position;
		newEffect.transform.rotation = zombie.transform.rotation;
	}

	void Update() {
		for (var i = 0; i < patientList.Count; i++) {
			// Destroyed components compare equal to null; --i keeps the next entry from being
			// skipped after RemoveAt.
			if (patientList[i] == null) {
				patientList.RemoveAt(i);
				GameController.instance.score += data.score;
				--i;
			}
		}
		if (patientList.Count == 0) {
			//Repulse crisis
			var repulse = GetComponent<RepulsiveObject>();
			GameController.instance.changeHappiness(repulse.data.happinessEarn);
			Destroy(gameObject);
		}
	}
}
