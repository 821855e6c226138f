/*
 * Drives a decorative ball that plays idle behaviour in a loop. On enable it applies the country,
 * items and face set in the inspector, registers the idle clips and starts the first action. Each
 * action runs as a coroutine that sets nextReady when it ends: a random idle clip 70% of the time,
 * a pause of 0.5 to 1.2 seconds otherwise, or a clip requested through doAnimation. Update sees
 * the flag and starts the next action, so the coroutines never chain into each other directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0649
public class CountryBallBackground : CountryBallBase
{
	public CountryData country;
	public AnimationClip[] idleAnimations;
	public ObjectData decorationInsert;
	public ObjectData toolInHandInsert;
	public Texture faceInsert;
	/// <summary>
	/// Creates a new object on every read, holding only the renderer.
	/// </summary>
	public CountryBallSkeleton currentSkeleton { get { return new CountryBallSkeleton { renderer = renderer }; } }

	Coroutine current;
	Vector3 oriScale;
	bool nextReady;

	public void setDefaultFace(Texture texture = null)
	{
		defaultFace = texture;
	}

	protected override void init()
	{
		if (isInited)
			return;
		base.init();
		// The prefab's scale is captured once, before any setCountry call overwrites localScale.
		oriScale = transform.localScale;
	}

	void OnEnable()
	{
		init();
		if (country)
		{
			setCountry(country);
			// setCountry sets the scale to 1 or 0.6, and multiplying by oriScale keeps the
			// prefab's own scale. For example, oriScale (2,2,2) on a micronation gives 1.2.
			var scale = transform.localScale;
			scale.Scale(oriScale);
			transform.localScale = scale;
		}
		if (decorationInsert)
			setObject(decorationInsert);
		if (toolInHandInsert)
			setObject(toolInHandInsert);
		if (faceInsert)
		{
			setFace(faceInsert);
			defaultFace = faceInsert;
		}
		// setFace(null) shows defaultFace and also sets faceInsert to null, so an inserted face is
		// applied once and afterwards survives only as defaultFace.
		setFace(null);
		updateDisplay();

		var animation = GetComponent<Animation>();
		if (animation != null && idleAnimations.Length > 0)
		{
			List<AnimationClip> idleAnimationsList = new List<AnimationClip>();
			idleAnimationsList.AddRange(idleAnimations);

			foreach (var animationClip in idleAnimationsList)
			{
				animation.AddClip(animationClip, animationClip.name);
			}
			doNextAction();
		}
	}

	void Update()
	{
		if (nextReady)
		{
			nextReady = false;
			doNextAction();
		}
	}

	public override void setCountry(CountryData data)
	{
		country = data;
		base.setCountry(data);
	}

	public void doNextAction()
	{
		resetPose();
		if (current != null)
			StopCoroutine(current);
		// About 70% of actions play an idle clip and the rest just wait.
		if (Random.value < 0.7f)
			current = StartCoroutine("doIdle");
		else
			current = StartCoroutine("doWait");
	}

	public void doAnimation(AnimationClip clip)
	{
		if (current != null)
			StopCoroutine(current);
		resetPose();
		current = StartCoroutine(doAnimationInternal(clip));
	}

	IEnumerator doIdle()
	{
		if (idleAnimations.Length > 0)
		{
			var idleAnimation = idleAnimations[Random.Range(0, idleAnimations.Length)];

			gameObject.GetComponent<Animation>().Play(idleAnimation.name);

			yield return new WaitForSeconds(idleAnimation.length);
		}

		// The flag is set even when there are no idle clips, so the loop falls back to a new
		// action on the next frame.
		nextReady = true;
	}

	IEnumerator doWait()
	{
		yield return new WaitForSeconds(Random.Range(0.5f, 1.2f));
		nextReady = true;
	}

	IEnumerator doAnimationInternal(AnimationClip clip)
	{
		var a = GetComponent<Animation>();
		// A clip is only registered if no clip of that name is already on the Animation component.
		if (a.GetClip(clip.name) == null)
			a.AddClip(clip, clip.name);
		a.Play(clip.name);
		yield return new WaitForSeconds(clip.length);
		nextReady = true;
	}

	public override void setFace(Texture texture = null)
	{
		base.setFace(texture);
		faceInsert = texture;
	}

	void OnDisable()
	{
		// Restores the default face, because a clip may have changed it when it was cut short.
		setFace();
		if (current != null)
			StopCoroutine(current);
	}

	public AnimationClip lookAndPickAnimation;
	public AnimationClip crossAnimation;
	public bool unlocked = true;
	public string unlockKey;

	public IEnumerator lookAndPick()
	{
		doAnimation(lookAndPickAnimation);
		// The caller waits out the clip. The loop then resumes through nextReady, which
		// doAnimationInternal sets.
		yield return new WaitForSeconds(lookAndPickAnimation.length);
	}

	public IEnumerator cross()
	{
		doAnimation(crossAnimation);
		yield return new WaitForSeconds(crossAnimation.length);
	}
}
