/*
 * Stages an ending with a crowd of random country balls in two rectangular areas, while a tagged
 * dialogue script plays across two camera setups. Start spawns and spreads the crowd and hides all
 * canvases. startAnimation then runs doAnimation, which shows speech bubbles, turns the player,
 * and plays the America gun and idle animations. A "[camera]" line switches to camera2 and sets a
 * step counter that picks which pair of canvases the player and USA speak through. Animation
 * events on the USA model call OnUSAnimationMessage to play pick and reload sounds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class NoWallEnding : EndingBase
{
	public Camera camera1;
	public Camera camera2;
	public Transform camera2Spot2;
	public CountryBallBackground player;
	public CountryBallBackground america;
	public CountryBallBackground countrySource;
	public Animation americaAnimation;
	public Transform spawnFrontRef;
	public Transform spawnBackRef;
	public int countryFrontNum;
	public int countryBackNum;
	public Canvas canvas1player;
	public Canvas canvas1usa;
	public Canvas canvas2player;
	public Canvas canvas2usa;
	public AudioClip pickSound;
	public AudioClip reloadSound;
	public AudioClip music;

	/// <summary>
	/// Front and back crowds are kept apart so spreading only pushes balls within the same area.
	/// </summary>
	List<CountryBallBackground> frontBalls = new List<CountryBallBackground>();
	List<CountryBallBackground> backBalls = new List<CountryBallBackground>();

	void Start()
	{
		MusicSoundController.playMusic(null, true);

		camera1.gameObject.SetActive(true);
		camera2.gameObject.SetActive(false);
		setAvatar(player);
		canvas1player.gameObject.SetActive(false);
		canvas1usa.gameObject.SetActive(false);
		canvas2player.gameObject.SetActive(false);
		canvas2usa.gameObject.SetActive(false);

		// The first countryFrontNum balls go to the front area and the rest to the back; countries
		// are drawn with replacement, so repeats can occur.
		for (int i = 0; i < countryFrontNum + countryBackNum; i++)
		{
			var ball = Instantiate(countrySource);
			ball.setCountry(MainData.countryList[Random.Range(0, MainData.countryList.Count)]);
			bool isFront = i < countryFrontNum;
			var spawnRef = isFront ? spawnFrontRef : spawnBackRef;

			// Corners of a unit square in spawnRef's local space, mapped to world space, so
			// spawnRef's transform sets the area's position, size and angle.
			Vector3 a = spawnRef.TransformPoint(new Vector3(0f, 0f, 0f));
			Vector3 b = spawnRef.TransformPoint(new Vector3(1f, 0f, 0f));
			Vector3 c = spawnRef.TransformPoint(new Vector3(1f, 0f, 1f));
			Vector3 d = spawnRef.TransformPoint(new Vector3(0f, 0f, 1f));
			float r1 = Random.value;
			// Bilinear interpolation inside the area: r1 slides along edges a-b and d-c, and the
			// second value blends between them; r1 0.5 and second value 0 gives the midpoint of
			// a-b.
			Vector3 pos = Vector3.Lerp(Vector3.Lerp(a, b, r1), Vector3.Lerp(d, c, r1), Random.value);
			ball.transform.position = pos;
			ball.transform.localEulerAngles = new Vector3(0f, Random.Range(-45f, 45f), 0f);

			// Parenting ties the spawned balls' lifetime to this object.
			ball.transform.parent = transform;
			if (isFront)
			{
				frontBalls.Add(ball);
			}
			else
			{
				backBalls.Add(ball);
			}
		}

		// Three relaxation passes: any same-area pair closer than 16 units is pushed apart along
		// their line by the shortfall, half each. Later pushes can crowd other pairs again, which
		// is why the passes repeat.
		for (int k = 0; k < 3; k++)
		{
			for (int i = 0; i < frontBalls.Count; i++)
			{
				for (int j = i + 1; j < frontBalls.Count; j++)
				{
					Vector3 d = frontBalls[i].transform.position - frontBalls[j].transform.position;
					if (d.magnitude < 16f)
					{
						// Example: balls 10 apart get d of length 6 and each moves 3, leaving them
						// 16 apart; coincident balls have a zero direction and are not moved.
						d = d.normalized * (16f - d.magnitude);
						frontBalls[i].transform.position += d / 2;
						frontBalls[j].transform.position -= d / 2;
					}
				}
			}

			for (int i = 0; i < backBalls.Count; i++)
			{
				for (int j = i + 1; j < backBalls.Count; j++)
				{
					Vector3 d = backBalls[i].transform.position - backBalls[j].transform.position;
					if (d.magnitude < 16f)
					{
						d = d.normalized * (16f - d.magnitude);
						backBalls[i].transform.position += d / 2;
						backBalls[j].transform.position -= d / 2;
					}
				}
			}
		}
	}

	public override void startAnimation(GameOverController controller)
	{
		base.startAnimation(controller);
		StartCoroutine("doAnimation");
	}

	IEnumerator doAnimation()
	{
		script = TextManager.endings.GetList(scriptKey).ToArray();

		yield return new WaitForSeconds(1f);

		// The USA's opening bubble appears before the loop, and the per-line hiding leaves it
		// alone until "[camera]".
		canvas1usa.gameObject.SetActive(true);

		yield return new WaitForSeconds(1f);


		int step = 0;
		foreach (var s in script)
		{
			canvas1player.gameObject.SetActive(false);
			canvas2player.gameObject.SetActive(false);
			canvas2usa.gameObject.SetActive(false);

			bool isBubble = false;
			if (s.StartsWith("[av]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[av]", string.Empty);
				// step 0 uses the first camera's canvases and step 1 the second's.
				var canvas = step == 0 ? canvas1player : canvas2player;
				canvas.gameObject.SetActive(true);
				canvas.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[av_rotate]"))
			{
				// Turns the player to 45 degrees over 0.5 s, then holds 1 s with no bubble wait.
				player.transform.DORotate(new Vector3(0f, 45f, 0f), 0.5f).SetEase(Ease.Linear);
				yield return new WaitForSeconds(1f);
			}
			else if(s.StartsWith("[us]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[us]", string.Empty);
				var canvas = step == 0 ? canvas1usa : canvas2usa;
				canvas.gameObject.SetActive(true);
				canvas.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[us_gun]"))
			{
				// Moves camera2 to its second spot while the gun-pull animation plays.
				camera2.transform.DOMove(camera2Spot2.position, 0.5f).SetEase(Ease.Linear);
				americaAnimation.Play("usa_pullGun");
				yield return new WaitForSeconds(1f);
			}
			else if (s.StartsWith("[us_up]"))
			{
				america.resetPose();
				america.idleAnimations = new AnimationClip[0];
				americaAnimation.Play("Idle02");
			}
			else if (s.StartsWith("[camera]"))
			{
				// Hides the USA opening bubble, swaps cameras, and sets step to 1 so later speech
				// uses the second canvas pair.
				canvas1usa.gameObject.SetActive(false);
				camera1.gameObject.SetActive(false);
				camera2.gameObject.SetActive(true);
				step = 1;
				yield return new WaitForSeconds(1f);
			}

			float time = Time.realtimeSinceStartup;
			// Bubble lines wait up to 4 unscaled seconds or until a click.
			while (isBubble && Time.realtimeSinceStartup - time < 4f && !Input.GetMouseButtonDown(0))
			{
				yield return null;
			}

			// One extra frame so a click ending this line is not read again by the next wait.
			yield return null;
		}

		canvas1player.gameObject.SetActive(false);
		canvas1usa.gameObject.SetActive(false);
		canvas2player.gameObject.SetActive(false);
		canvas2usa.gameObject.SetActive(false);

		controller.showResult();
		MusicSoundController.playMusic(music, true);
		yield break;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// Outlines both spawn areas in red, skipping any that are unassigned.
		foreach (var spawnRef in new Transform[] { spawnFrontRef, spawnBackRef })
		{
			if (spawnRef == null)
			{
				continue;
			}

			Vector3 a = spawnRef.TransformPoint(new Vector3(0f, 0f, 0f));
			Vector3 b = spawnRef.TransformPoint(new Vector3(1f, 0f, 0f));
			Vector3 c = spawnRef.TransformPoint(new Vector3(1f, 0f, 1f));
			Vector3 d = spawnRef.TransformPoint(new Vector3(0f, 0f, 1f));

			Gizmos.DrawLine(a, b);
			Gizmos.DrawLine(b, c);
			Gizmos.DrawLine(c, d);
			Gizmos.DrawLine(d, a);
		}
	}

	/// <summary>
	/// Receives animation event strings from the USA animation; values other than "pick" and
	/// "reload" are ignored.
	/// </summary>
	public void OnUSAnimationMessage(string value)
	{
		if (value == "pick")
		{
			MusicSoundController.playSound(pickSound, 1f);
		}
		else if (value == "reload")
		{
			MusicSoundController.playSound(reloadSound, 1f);
		}
	}
}
