/*
 * Moves a country ball across the planet surface toward the top pole, then either pays out or
 * drains the wall game's health. decideAI offers the behaviour while the ball lives, doAction runs
 * doGetClose on the ball, and the coroutine steps it each frame until it is inside the invade
 * angle.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImmigrantBehaviour:AdditionalAI, IHitFilter {
	public int score;
	public int moneyScore;
	public AnimationClip attackAnimation;
	public bool money;
	public float walkSpeed = 8.0f;
	public float damagePercentagePerSecond = 0.1f;
	/// <summary>
	/// Every enabled instance, added in OnEnable and removed in OnDisable.
	/// </summary>
	public static List<ImmigrantBehaviour> list = new List<ImmigrantBehaviour>();

	WallGameController main;
	CountryBall ball;

	void OnEnable() {
		main = GameController.getInstance<WallGameController>();
		list.Add(this);
		GameController.registerCrisis(this);
	}

	void OnDisable() {
		list.Remove(this);
		GameController.unregisterCrisis(this);
	}

	void Update() {
	}

	public override void addAnimation(CountryBall ball, List<AnimationClip> list) {
		list.Add(attackAnimation);
	}

	public override void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list) {
		// Dead balls (hp 0 or less) get no choice from this behaviour.
		if (ball.hp > 0.0f) {
			list.Add(
				new CountryBallBase.RandomChoice() {
					data = this,
					weight = 1.0f,
					permission = 1.0f
				}
			);
		}
	}

	public override Coroutine doAction(CountryBall ball) {
		return ball.StartCoroutine(doGetClose(ball));
	}

	public System.Collections.IEnumerator doGetClose(CountryBall ball) {
		yield return null;
		var animation = ball.GetComponent<Animation>();
		animation.Play(ball.animations.walkAnimation.name);

		while (true) {
			// rot3 is identity, so each frame rotates the ball's surface position toward straight
			// up by walkSpeed degrees per second, while its heading turns toward the pole at up to
			// 180 degrees per second.
			var rot1 = Quaternion.FromToRotation(Vector3.up, ball.transform.position);
			var rot2 = Quaternion.Inverse(rot1) * ball.transform.rotation;
			var rot3 = Quaternion.FromToRotation(Vector3.up, Vector3.up);
			var up = Quaternion.Inverse(rot1) * rot3 * Vector3.up;
			up.y = 0;
			var rot4 = Quaternion.FromToRotation(Vector3.forward, up);
			var diff = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(rot1 * Vector3.up, rot3 * Vector3.up), 1) * ball.transform.position - ball.transform.position;

			var newRot1 = Quaternion.RotateTowards(rot1, rot3, Time.deltaTime*walkSpeed);
			var newRot2 = Quaternion.RotateTowards(rot2, rot4, Time.deltaTime*180);
			ball.transform.rotation = newRot1 * newRot2;
			ball.transform.position = newRot1 * Vector3.up * GameController.instance.planet.radius;
			// Money carriers must get twice as close: with an invadeAngle of 20 they stop under 10
			// degrees, others under 20.
			if (Vector3.Angle(Vector3.up, ball.transform.position) < (!money ? main.invadeAngle : main.invadeAngle*0.5f)) {
				break;
			}
			yield return null;
		}

		if (money) {
			main.score += moneyScore;
			// Zeroed so OnDestroy does not add score on top of moneyScore.
			score = 0;
			TempData.current.coinRecord+=2;
			GameController.getInstance<WallGameController>().richReach(this);
			TempData.current.crisisFixedRecord+=1;
			yield return null;
		} else {
			animation.Play(attackAnimation.name);
			// Never exits; health drops by damagePercentagePerSecond each second until the
			// coroutine is stopped.
			while (true) {
				yield return null;
				main.changeHealth(-damagePercentagePerSecond * Time.deltaTime);
			}
		}
	}

	void OnDestroy() {
		main.score += score;
	}

	public DamageData processDamage(DamageData damageData) {
		// Works on the clone, then multiplies damage by 1.5 (10 becomes 15) and clears sin and
		// depress.
		damageData = damageData.clone();
		damageData.damage *= 1.5f;
		damageData.sin = 0.0f;
		damageData.depress = 0.0f;
		return damageData;
	}
}
