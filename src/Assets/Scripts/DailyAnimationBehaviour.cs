/*
 * Offers one animation clip as a weighted random choice for a CountryBall. When picked, doAction
 * plays the clip on the ball, polls the Animation on this behaviour's own object until it stops,
 * then calls the ball's doNextAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyAnimationBehaviour : AdditionalAI
{
	public AnimationClip animation;
	public float weight = 1f;

	public override void addAnimation(CountryBall ball, List<AnimationClip> list)
	{
		list.Add(animation);
	}

	public override void decideAI(CountryBall ball, List<CountryBallBase.RandomChoice> list)
	{
		// The weight sets this choice's odds against the others in the list, and data records this
		// behaviour as the chosen entry.
		list.Add(new CountryBallBase.RandomChoice {
			data = this,
			weight = weight
		});
	}

	public IEnumerator doWork(CountryBall ball)
	{
		ball.GetComponent<Animation>().Play(animation.name);
		while (GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}
		ball.doNextAction();
	}

	public override Coroutine doAction(CountryBall ball)
	{
		return StartCoroutine(doWork(ball));
	}
}
