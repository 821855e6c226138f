/*
 * Zombie AI for a country ball: it counts as a crisis while enabled and offers one choice while
 * the ball lives. Its action plays the transform clip on the first hunt only, then walks over the
 * planet toward the nearest living innocent ball and bites it within biteDistance. Every path ends
 * with doNextAction so the AI picks again; a vanished or no longer innocent target ends the walk
 * early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Put on a ball by ZombieApocalypse: the ball turns, then hunts the nearest healthy ball and bites it, which makes
// that ball a zombie of the same apocalypse. A zombie is no longer innocent.
public class ZombieBehaviour : AdditionalAI {
	public ZombieApocalypse apocalypse;
	public float walkSpeed = 8f;
	public float biteDistance = 12f;
	/// <summary>
	/// Set by the first hunt so the transform clip plays once.
	/// </summary>
	bool transformed;

	void OnEnable() {
		GameController.registerCrisis(this);
	}

	void OnDisable() {
		GameController.unregisterCrisis(this);
	}

	void Start() {
		var ball = GetComponent<CountryBall>();
		ball.setFace(apocalypse.zombieLook, true);
		ball.doNextAction();
	}

	public override void addAnimation(CountryBall ball, List<AnimationClip> list) {
		list.Add(apocalypse.transformAnimation);
		list.Add(apocalypse.idleAnimation);
		list.Add(apocalypse.walkAnimation);
		list.Add(apocalypse.biteAnimation);
	}

	public override void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list) {
		// A dead zombie adds no choice, so it stops hunting.
		if (ball.hp > 0.0f) {
			list.Add(new CountryBallBase.RandomChoice {
				data = this,
				weight = 1.0f,
				permission = 1.0f
			});
		}
	}

	public override Coroutine doAction(CountryBall ball) {
		return ball.StartCoroutine(doHunt(ball));
	}

	IEnumerator doHunt(CountryBall ball) {
		var animation = ball.GetComponent<Animation>();
		if (!transformed) {
			transformed = true;
			yield return playAndWait(animation, apocalypse.transformAnimation);
		}

		var target = findVictim(ball);
		if (target == null) {
			yield return playAndWait(animation, apocalypse.idleAnimation);
			ball.doNextAction();
			yield break;
		}

		while (true) {
			// Rechecked every frame; a bitten or destroyed target ends the hunt without a bite.
			if (target == null || !target.isInnocent()) {
				ball.doNextAction();
				yield break;
			}
			var position = ball.transform.position;
			var goal = target.transform.position;
			if (Vector3.Distance(position, goal) <= biteDistance)
				break;
			if (!animation.IsPlaying(apocalypse.walkAnimation.name))
				animation.Play(apocalypse.walkAnimation.name);
			// Turns the position toward the goal by walkSpeed degrees per second (8 at 60 fps is
			// about 0.13 degrees a frame), then rescales it to the planet radius to stay on the
			// surface.
			position = Vector3.RotateTowards(position, goal, walkSpeed * Mathf.Deg2Rad * Time.deltaTime, 0).normalized * GameController.instance.planet.radius;
			ball.transform.rotation = MathUtil.direction2Rotation(goal - position, position);
			ball.transform.position = position;
			yield return null;
		}

		ball.transform.rotation = MathUtil.direction2Rotation(target.transform.position - ball.transform.position, ball.transform.position);
		MusicSoundController.playSound(apocalypse.attackSFX);
		yield return playAndWait(animation, apocalypse.biteAnimation);
		// The target may have changed during the bite clip; only a still innocent one is turned.
		if (target != null && target.isInnocent())
			apocalypse.createZombie(target);
		ball.doNextAction();
	}

	IEnumerator playAndWait(Animation animation, AnimationClip clip) {
		animation.Play(clip.name);
		while (animation.IsPlaying(clip.name))
			yield return null;
	}

	// The nearest innocent, living ball.
	CountryBall findVictim(CountryBall ball) {
		CountryBall nearest = null;
		foreach (var other in CountryBall.getInnocentList()) {
			if (other.hp <= 0.0f)
				continue;
			if (nearest == null || Vector3.Distance(ball.transform.position, other.transform.position) < Vector3.Distance(ball.transform.position, nearest.transform.position))
				nearest = other;
		}
		return nearest;
	}
}
