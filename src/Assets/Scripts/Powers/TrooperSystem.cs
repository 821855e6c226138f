/*
 * Player power that drops one parachuting trooper ball onto a tapped spot on the planet and lets
 * later taps redirect it. A tap with no live ball and no cooldown starts sendTroop, which spawns
 * and equips the ball, slides it down over fallTime, shrinks and removes the parachute, then
 * enables it. Taps made while an enabled ball exists call setTarget instead. Update counts the
 * cooldown down only while no ball exists, and getProgress reports 0 during that time, so the
 * power stays blocked until the trooper is gone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TrooperSystem : PlayerWeapon
{
	public LineRenderer rangeCircle;
	public float coolDownDuration = 5f;
	public float fallTime = 5f;
	public GameObject tapEffect;
	public CountryData country;
	public ObjectData headgear;
	public ObjectData handgear;
	public GameObject parachuteSource;
	public TrooperCountryBall ballSource;
	public AudioClip trooperOutSound;
	public AudioClip closeParachuteSound;
	public AudioClip redeploySound;

	private TrooperCountryBall ball;
	private float coolDown;

	public override void onEarthTap(UnityEngine.EventSystems.BaseEventData baseEvent)
	{
		var e = baseEvent as UnityEngine.EventSystems.PointerEventData;
		// Pointer releases that end a drag are not treated as taps.
		if (e.dragging)
			return;

		if (ball)
		{
			// The ball stays disabled while it is falling, so taps made during the descent are
			// ignored.
			if (ball.enabled)
			{
				RaycastHit hit;
				if (raycastGround(e.pressPosition, out hit))
				{
					var effect = createTapEffect(tapEffect, hit);
					ball.setTarget(hit.point);
					if (redeploySound)
						MusicSoundController.playSound(redeploySound);
				}
			}
		}
		else
		{
			if (coolDown > 0)
				return;

			RaycastHit hit;
			if (raycastGround(e.pressPosition, out hit))
			{
				var effect = createTapEffect(tapEffect, hit);
				StartCoroutine(sendTroop(hit.point));
				// The cooldown is set at launch, but Update only counts it down once the ball no
				// longer exists.
				coolDown = coolDownDuration;
			}
		}
	}

	void Start()
	{
		if (rangeCircle)
		{
			var points = new Vector3[rangeCircle.positionCount];
			// Turns the attack radius, as arc length on the surface, into degrees of latitude: 360
			// * arc / circumference. For example, radius 10 on a planet of radius 100 gives 3600 /
			// 628.3, or about 5.73 degrees.
			var rotateDelta = Quaternion.Euler(360 * ballSource.attackRadius / (GameController.instance.planet.radius * 2 * Mathf.PI), 0, 0);
			for (int i = 0; i < points.Length; i++)
			{
				// The step divides by Length - 1, so the last point lands at 360 degrees and
				// closes the loop.
				float yDelta = ((float)i) / (points.Length - 1) * 360;
				points[i] = (Quaternion.Euler(0, yDelta, 0) * rotateDelta * Vector3.up * GameController.instance.planet.radius);
			}
			rangeCircle.SetPositions(points);
			// The ring is built around the up axis at the origin. Update later copies the ball's
			// rotation, whose up axis points toward the landing spot, so the ring follows the
			// ball.
			rangeCircle.transform.position = Vector3.zero;
			rangeCircle.enabled = false;
		}
	}

	public override void activite()
	{
		base.activite();
		if (rangeCircle)
			rangeCircle.enabled = true;
	}

	public override void deactivite()
	{
		base.deactivite();
		if (rangeCircle)
			rangeCircle.enabled = false;
	}

	public override float getProgress()
	{
		if (ball)
		{
			return 0;
		}

		// Example: with coolDownDuration 5 and 2 seconds left, progress is 1 - 0.4 = 0.6.
		return 1 - (coolDown / coolDownDuration);
	}

	void Update()
	{
		if (ball)
		{
			if (rangeCircle)
				rangeCircle.transform.rotation = ball.transform.rotation;
		}
		else
		{
			// This also hides the ring once the ball has been destroyed.
			if (rangeCircle)
				rangeCircle.enabled = false;

			if (coolDown > 0)
			{
				coolDown -= Time.deltaTime;
			}
		}
	}

	IEnumerator sendTroop(Vector3 position)
	{
		TempData.current.troopersRecord++;
		ball = Instantiate<TrooperCountryBall>(ballSource);
		if (country)
		{
			ball.setCountry(country);
		}
		else
		{
			ball.setCountry(MainData.avatarCountry);
		}
		MusicSoundController.playSound(trooperOutSound);
		if (rangeCircle)
			rangeCircle.enabled = true;
		ball.setObject(headgear);
		ball.setObject(handgear);
		ball.enabled = false;
		// Up points along position, away from the origin. Forward is -position turned by up to 90
		// degrees toward the camera's back, so the ball faces the viewer.
		ball.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(-position, -Camera.main.transform.forward, 90 * Mathf.Deg2Rad, 0), position);
		var parachute = Instantiate<GameObject>(parachuteSource);
		// Joint.None resolves to the ball's root transform, so the parachute moves with the ball
		// as it falls.
		parachute.transform.parent = ball.getJoint(CountryBallBase.Joint.None);
		parachute.transform.localPosition = new Vector3(0, 5, 0);
		parachute.transform.rotation = ball.transform.rotation;
		// The ball starts 50 units above the target along its own up axis and moves linearly down
		// onto the target.
		ball.transform.position = position + ball.transform.rotation * new Vector3(0, 50, 0);
		ball.transform.DOMove(position, fallTime).SetEase(Ease.Linear);
		yield return new WaitForSeconds(fallTime);
		parachute.transform.DOScale(new Vector3(0.8f, 0.4f, 0.8f), 0.5f).SetEase(Ease.Linear);
		MusicSoundController.playSound(closeParachuteSound);
		yield return new WaitForSeconds(0.5f);
		Destroy(parachute);
		// The ball may have been destroyed during the fall, so it is only activated if it still
		// exists.
		if (ball)
		{
			ball.setWorking();
			ball.enabled = true;
		}
	}
}
