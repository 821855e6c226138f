/*
 * A crisis that lets its carrier throw a nuke. After waitDuration it offers a throw choice to the
 * ball's AI, and doAction plays the throw animation. It then clones this component and flies the
 * clone along an arc, where it lands, explodes, deals radius damage with knockback and lowers
 * happiness. The clone is marked thrown before its first Update, so its wait timer never runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyNuke : AdditionalAI
{
	public AnimationClip throwAnimation;
	public CrisisData data;
	private float timer = 0;

	// Use this for initialization
	private void Start()
	{
		GameController.registerCrisis(this);
	}

	private void OnDestroy()
	{
		GameController.unregisterCrisis(this);
	}

	private bool waitMessage = false;
	private bool isThrown = false;

	public float throwheight = 10;
	public float throwDistance = 90;
	public float throwDuration = 2;
	public float waitDuration = 20;
	public GameObject explosionSource;

	public float effectiveRadius = 25;
	public float bounce = 5;
	public float damage = 5;

	public float happiness = 0.05f;

	private bool spoken = false;

	private float depress;

	// Update is called once per frame
	private void Update()
	{
		if(GameController.instance == null)
		{
			return;
		}
		if (!isThrown)
			timer += Time.deltaTime * GameController.instance.getLearningLerp(0.1f,1);
		if (timer > waitDuration - 2 && !spoken)
		{
			CountryBall userBall = GetComponentInParent<CountryBall>();
			GameController.instance.npcSpeak.talk(userBall, data, "enemy");
			spoken = true;
		}
	}


	public override void addAnimation(CountryBall ball, List<AnimationClip> list)
	{
		list.Add(throwAnimation);
	}

	public override void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list)
	{
		// The throw option is offered only once the scaled timer passes waitDuration.
		if (timer>waitDuration)
		list.Add(new CountryBallBase.RandomChoice
		{
			data = this,
			weight = 1,
			permission = 1
		});
	}

	public override Coroutine doAction(CountryBall ball)
	{
		return StartCoroutine(doWork(ball));
	}

	public IEnumerator doWork(CountryBall ball)
	{
		Animation ani = ball.GetComponent<Animation>();
		ani.Play(throwAnimation.name);
		waitMessage = true;
		// Waits until animationMessage clears the flag or the throw animation stops playing,
		// whichever happens first.
		while (waitMessage && ani.IsPlaying(throwAnimation.name))
		{
			yield return null;
		}

		EnemyNuke nuke = Instantiate(this);
		ShadowObject shadow = nuke.gameObject.AddComponent<ShadowObject>();
		shadow.size = 5;
		nuke.transform.position = transform.position;
		nuke.transform.rotation = transform.rotation;
		nuke.transform.localScale = Vector3.one;

		nuke.throwNuke(ball);
		ball.removeObject(ObjectData.ObjectType.Tool);
		ball.doNextAction();
	}

	public void throwNuke(CountryBall ball)
	{
		isThrown = true;
		StartCoroutine(doThrow(ball));
	}

	public IEnumerator doThrow(CountryBall ball)
	{
		Vector3 from = transform.position;
		// mid is the start position rotated by half of throwDistance degrees about the thrower's
		// right axis, and to is rotated by the same amount again. Then mid is pulled in to 0.8 of
		// the planet radius and to is placed on the surface.
		Vector3 mid = Quaternion.AngleAxis(throwDistance / 2, ball.transform.right) * transform.position;
		Vector3 to = Quaternion.AngleAxis(throwDistance / 2, ball.transform.right) * mid;

		mid = mid.normalized * GameController.instance.planet.radius * 0.8f;
		to = to.normalized * GameController.instance.planet.radius;

		Vector3 spinAxis = UnityEngine.Random.rotation * Vector3.forward;

		float t = 0;
		while (t < throwDuration)
		{
			t += Time.deltaTime;
			// Each frame the offset from mid is rotated by t/throwDuration of 360 minus the angle
			// between the two offsets. For example, 100° apart gives a 260° sweep. t can pass
			// throwDuration by the last frame's delta.
			float angle = 360 - Vector3.Angle(from - mid, to - mid);
			Vector3 axis = Vector3.Cross(to - mid, from - mid);

			transform.position = Quaternion.AngleAxis(angle * t / throwDuration, axis) * (from - mid) + mid;
			transform.rotation = Quaternion.AngleAxis(Time.deltaTime * 360, spinAxis) * transform.rotation;
			yield return null;
		}

		GameObject expl = Instantiate(explosionSource);
		expl.transform.up = expl.transform.position = transform.position;
		// Destroy takes effect at the end of the frame, so the damage loop below still runs and
		// transform still holds the landing position.
		Destroy(gameObject);

		print("hey check the enemy nuke damage");
		foreach (CountryBall cb in CountryBall.list)
		{
			// Hits are tested against the landing point to. Knockback points from the nuke's final
			// position toward each ball and is scaled by bounce.
			if (Vector3.Distance(cb.transform.position, to) < effectiveRadius)
			{
				cb.damage(new DamageData
				{
					damage = damage,
					sender = ball,
					type = DamageData.DamageType.Bounce,
					direction = (cb.transform.position - transform.position).normalized * bounce,
					depress = depress
				});
			}
		}
		GameController.instance.changeHappiness(-happiness);
		ball.doNextAction();
	}

	public void animationMessage(string msg)
	{
		waitMessage = false;
	}
}
