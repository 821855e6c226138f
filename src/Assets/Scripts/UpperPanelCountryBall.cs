/*
 * Drives a decorative country ball in the upper panel through an endless loop of random pauses and
 * idle animations, and lets callers interrupt that loop with key or remote-control animations.
 * currentCoroutine holds whichever step is running, so each public method stops it before starting
 * its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class UpperPanelCountryBall : CountryBallBase 
{
	public Animations animations;
	public GameObject[] equipmentsForAnimation;
	private Coroutine currentCoroutine;
	public bool isPlayer = false;
	[System.Serializable]
	public class Animations
	{
		public AnimationClip[] idleAnimations;
		public AnimationClip keyUp;
		public AnimationClip keyDown;
		public AnimationClip remotePick;
		public AnimationClip remoteControl;
	}

	IEnumerator doWait(){
		yield return new WaitForSeconds(Random.Range(0.5f,1.2f));
		// Each wait or idle ends by choosing the next action, which keeps the loop going.
		doNextAction();
	}

	IEnumerator doIdle(){
		GetComponent<Animation>().Play(animations.idleAnimations[Random.Range(0,animations.idleAnimations.Length)].name);
		while(GetComponent<Animation>().isPlaying)yield return null;
		yield return null;
		doNextAction();
	}


	

	/// <summary>
	/// Ends after starting the control clip without choosing a next action, so the idle loop
	/// resumes only when doIdleAnimation is called.
	/// </summary>
	IEnumerator doRemoteControl(){
		GetComponent<Animation>().Play(animations.remotePick.name);
		while(GetComponent<Animation>().isPlaying)yield return null;
		GetComponent<Animation>().Play(animations.remoteControl.name);
		
	}

	IEnumerator doKeyUp(){
		GetComponent<Animation>().Play(animations.keyUp.name);
		yield return null;
	}

	IEnumerator doKeyDown(){
		GetComponent<Animation>().Play(animations.keyDown.name);
		yield return null;
	}

	
	protected override void Awake ()
	{
		base.Awake ();

	}

	void OnEnable()
	{
		doIdleAnimation();
	}

	void doNextAction(){
		resetPose();
		var randomAction = new List<RandomChoice>();
		randomAction.Add(new RandomChoice{name = "doIdle", weight = 1});
		randomAction.Add(new RandomChoice{name = "doWait", weight = 0.5f});
		randomAction.Add(new RandomChoice{name = "doRotate", weight = 0.8f});
		randomAction.Add(new RandomChoice{name = "doWander", weight = 1});
		float totalWeight = 0;
		foreach(var e in randomAction)totalWeight +=e.weight;
		// Weights total 3.3, so a draw of 1 or less picks doIdle, about 30 percent of the time.
		float curWeight = Random.Range(0f, totalWeight);
		string target = null;
		foreach (var e in randomAction)
		{
			curWeight -= e.weight;
			if (curWeight <= 0)
			{
				target = e.name;
				break;
			}
		}

		// Any choice other than doIdle leads to another wait.
		if (target=="doIdle")
		{
			currentCoroutine = StartCoroutine("doIdle");
		}
		else
		{
			currentCoroutine = StartCoroutine("doWait");
		}
	}

	public override void updateDisplay ()
	{
		base.updateDisplay ();
		// Every object under each entry in extras is moved to this object's layer.
		foreach (var e in extras){
			var allObj = e.gameObject.GetComponentsInChildren<Transform>();
			foreach(var obj in allObj){
				obj.gameObject.layer = gameObject.layer;
			}
		}
	}
	
	public void doRemotePickAnimation()
	{
		foreach (var e in equipmentsForAnimation) e.SetActive(false);
		resetPose();
		if (currentCoroutine != null)StopCoroutine(currentCoroutine);
		currentCoroutine = StartCoroutine("doRemoteControl");
	}
	public void doKeyUpAnimation()
	{
		foreach (var e in equipmentsForAnimation) e.SetActive(false);
		resetPose();
		if (currentCoroutine != null)StopCoroutine(currentCoroutine);
		currentCoroutine = StartCoroutine("doKeyUp");
	}
	public void doKeyDownAnimation()
	{
		// Unlike the other triggers, this leaves equipment visibility and pose unchanged.
		if (currentCoroutine != null)StopCoroutine(currentCoroutine);
		currentCoroutine = StartCoroutine("doKeyDown");
	}
	public void doIdleAnimation()
	{
		foreach (var e in equipmentsForAnimation) e.SetActive(false);
		resetPose();
		if (currentCoroutine != null) StopCoroutine(currentCoroutine);
		currentCoroutine = StartCoroutine("doWait");
	}

}
