/*
 * A weapon that cannot attack: taps only show a speech line and play the fail sound. activite
 * shows the rig and starts startAnimation, which tweens satellite, panels and radar into place
 * over startDuration, sets radarReady, then loops a bob and pulse until deactivite stops it. While
 * radarReady is set, LateUpdate refills the particle system each frame with one dot per crisis
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Satellite : PlayerWeapon {
	public float startHeight = 5;
	public float startAngle = 45;
	public float startDuration = 2;

	public GameObject root;
	public FaceToCamera cameraLocater;
	public Transform satellite;
	public Transform ceilRootPositive;
	public Transform ceilRootNegative;
	public Transform[] ceilsPositive;
	public Transform[] ceilsNegative;

	private Vector3 satelliteOriPos;

	public LineRenderer line;
	public float lineMaxRadius = 24;

	public ParticleSystem particles;
	public float uiAngle = 45;
	public float uiDotHeight = 78;

	public Renderer radarCircle;

	private bool radarReady = false;
	private Vector3 radarOriScale;

	public string[] speech = {"This satellite is just for spying", "Satellite can't attack"};

	public override void onEarthTap (BaseEventData baseEvent) {
		var eventData = baseEvent as PointerEventData;

		if(eventData.dragging) return;

		GameController.instance.commonLibrary.upperTextBubble.showText(speech[Random.Range(0, speech.Length)], false);
		MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap);
	}

	/// <summary>
	/// Rest pose is captured before anything moves, since startAnimation offsets from these values.
	/// </summary>
	private void Awake() {
		satelliteOriPos = satellite.transform.localPosition;
		radarOriScale = radarCircle.transform.localScale;
		root.SetActive(false);
		line.gameObject.SetActive(false);
		radarReady = false;
	}

	public override void activite () {
		root.SetActive(true);
		base.activite();
		
		// Started by name so deactivite can stop it with StopCoroutine("startAnimation").
		StartCoroutine("startAnimation");

		// LateUpdate draws no dots until the intro finishes.
		radarReady = false;
	}

	IEnumerator startAnimation(){
		satellite.localPosition = satelliteOriPos + new Vector3(0, startHeight, 0);
		satellite.DOLocalMove(satelliteOriPos, startDuration);

		// The panel roots start turned half of startAngle each way and tween back to zero, while
		// each panel starts at the full angle.
		ceilRootPositive.localEulerAngles = new Vector3(0, startAngle / 2, 0);
		ceilRootNegative.localEulerAngles = new Vector3(0, -startAngle / 2, 0);

		ceilRootPositive.DOLocalRotate(new Vector3(0, 0, 0), startDuration);
		ceilRootNegative.DOLocalRotate(new Vector3(0, 0, 0), startDuration);

		foreach (var item in ceilsPositive){
			item.localEulerAngles = new Vector3(0, startAngle, 0);
			item.DOLocalRotate(new Vector3(0, 0, 0), startDuration);
		}

		foreach (var item in ceilsNegative){
			item.localEulerAngles = new Vector3(0, -startAngle, 0);
			item.DOLocalRotate(new Vector3(0, 0, 0), startDuration);
		}

		// The radar alpha starts at 0 and tweens to 0.5 while its scale grows from half to full.
		radarCircle.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0));
		radarCircle.sharedMaterial.DOColor(new Color(0.5f, 0.5f, 0.5f, 0.5f), "_TintColor", startDuration);

		radarCircle.transform.localScale = radarOriScale * 0.5f;
		radarCircle.transform.DOScale(radarOriScale, startDuration);

		yield return new WaitForSeconds(startDuration);
		radarReady = true;

		var timer = 0f;
		// Runs until stopped; sin(timer·π/2) has a period of 4 seconds, so alpha pulses between
		// 0.4 and 0.6 and the satellite bobs ±0.5 around its rest position.
		while(true){
			timer += Time.deltaTime;
			radarCircle.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f + 0.1f * Mathf.Sin(timer * Mathf.PI * 0.5f)));
			satellite.localPosition = satelliteOriPos + new Vector3(0, 0.5f * Mathf.Sin(timer * Mathf.PI * 0.5f), 0);
			yield return null;
		}
	}

	public override void deactivite () {
		base.deactivite();
		StopCoroutine("startAnimation");

		// Kills the satellite and panel tweens so they don't keep moving once the rig is hidden.
		satellite.DOKill();
		foreach (var item in ceilsPositive){
			item.DOKill();
		}
		foreach (var item in ceilsNegative){
			item.DOKill();
		}

		root.SetActive(false);
		line.gameObject.SetActive(false);
		radarReady = false;
	}

	private void LateUpdate() {
		if(radarReady == false) return;

		// Rebuilt every frame so dots follow the current crisis list.
		var dotList = new List<ParticleSystem.Particle>();
		foreach (MonoBehaviour item in GameController.getCrisisList()){
			var t = item.GetComponent<Transform>();
			
			var dot = new ParticleSystem.Particle();
			dot.startColor = Color.white;
			dot.startSize = particles.main.startSize.Evaluate(0.5f);
			// Interpolates between the rotation taking up to the camera's adjusted up and the one
			// taking up to the crisis's position, at uiAngle/180 (45 gives 0.25), then places the
			// dot on a sphere of radius uiDotHeight; the dot sits a quarter of the way from the
			// view center toward the crisis.
			dot.position =	Quaternion.Lerp(
								Quaternion.FromToRotation(
									Vector3.up,
									Camera.main.transform.rotation * Quaternion.Euler(cameraLocater.rotation) * Vector3.up
								),
								Quaternion.FromToRotation(
									Vector3.up,
									t.position
								),
								uiAngle / 180) * Vector3.up * uiDotHeight;

			// A fresh lifetime keeps each dot alive until the next frame replaces it.
			dot.remainingLifetime = dot.startLifetime = 1;

			dotList.Add(dot);
		}

		// Clearing first leaves only the current dots.
		particles.Clear();
		particles.SetParticles(dotList.ToArray(), dotList.Count);
	}
}
