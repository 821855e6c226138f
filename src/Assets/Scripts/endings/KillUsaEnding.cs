/*
 * Stages an ending in which two rings of country balls surround the origin while a tagged dialogue
 * script plays. A "[camera]" line switches to an orbiting camera and arms every ball. Start fills
 * the rings. startAnimation silences the music, sets the avatar and launches doAnimation, which
 * shows speech canvases line by line, then calls controller.showResult and starts the ending
 * music. Update keeps camera2 circling cameraTarget. The balls list and franceBall are created in
 * Start and are later used by doAnimation and OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KillUsaEnding : EndingBase
{
	public Camera camera1;
	public Camera camera2;
	public CountryBallBackground player;
	public CountryBallBackground ballSource;
	public Canvas canvasPlayer;
	public Canvas canvasUK;
	public Canvas canvasJob;
	public AudioClip music;
	public float firstRingRadius;
	public float secondRingRadius;
	public Vector2 cameraRingPos;
	public CountryData[] firstRingCountrys;
	public CountryData[] exceptionCountrys;
	public Transform cameraTarget;
	public float spinPeriod = 24f;

	/// <summary>
	/// Holds every spawned ball except the France one; armed with random weapons on "[camera]" and
	/// destroyed in OnDestroy.
	/// </summary>
	List<CountryBallBase> balls;
	public ObjectData[] weapons;
	public CountryData franceData;
	/// <summary>
	/// Kept out of balls so it receives franceWeapon instead of a random pick.
	/// </summary>
	CountryBallBase franceBall;
	public ObjectData franceWeapon;

	public override void startAnimation(GameOverController controller)
	{
		MusicSoundController.playMusic(null, true);
		setAvatar(player);
		base.startAnimation(controller);
		StartCoroutine("doAnimation");
	}

	void Start()
	{
		// Candidate pool for random picks; the first-ring and exception countries are removed so
		// random choices skip them.
		List<CountryData> sourceCountrys = new List<CountryData>();
		sourceCountrys.AddRange(MainData.countryList);

		foreach (var c in firstRingCountrys)
		{
			sourceCountrys.Remove(c);
		}
		foreach (var c in exceptionCountrys)
		{
			sourceCountrys.Remove(c);
		}

		List<CountryData> list = new List<CountryData>();
		list.AddRange(firstRingCountrys);
		// Adds four random countries to the fixed first ring, removing each pick from the pool so
		// the inner ring does not repeat it; the pool needs at least four entries.
		for (int i = 0; i < 4; i++)
		{
			var c = sourceCountrys[Random.Range(0, sourceCountrys.Count)];
			list.Add(c);
			sourceCountrys.Remove(c);
		}
		RandomMisc.RandomSort(list);

		balls = new List<CountryBallBase>();
		for (int i = 0; i < list.Count; i++)
		{
			var c = Instantiate(ballSource);
			c.setCountry(list[i]);
			// Balls are spaced evenly by angle, then jittered up to 3 units on x and z: with 8
			// countries, ball 2 sits at 90 degrees on firstRingRadius.
			c.transform.position = Quaternion.Euler(0f, 360f * i / list.Count, 0f) * new Vector3(0f, 0f, firstRingRadius) + new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f));
			// Points each ball toward the origin.
			c.transform.forward = -c.transform.position;
			balls.Add(c);
		}

		int num = 18;
		for (int i = 0; i < num; i++)
		{
			var c = Instantiate(ballSource);
			// Slot 0 of the outer ring is always France; slots 1 to 17 are drawn from the pool and
			// removed so they do not repeat.
			CountryData data = i == 0 ? franceData : sourceCountrys[Random.Range(0, sourceCountrys.Count)];
			c.setCountry(data);
            sourceCountrys.Remove(data);
			// 18 slots puts the outer balls 20 degrees apart, with up to 5 units of jitter.
			c.transform.position = Quaternion.Euler(0f, 360f * i / num, 0f) * new Vector3(0f, 0f, secondRingRadius) + new Vector3(Random.Range(-5f, 5f), 0f, Random.Range(-5f, 5f));
			c.transform.forward = -c.transform.position;
			if (i == 0)
			{
				franceBall = c;
			}
			else
			{
				balls.Add(c);
			}
		}
	}

	void Update()
	{
		if (camera2.gameObject)
		{
			// One full orbit every spinPeriod seconds, at height cameraRingPos.y and radius
			// cameraRingPos.x: with spinPeriod 24 and Time.time 6, the angle is 90 degrees.
			camera2.transform.position = Quaternion.Euler(0f, Time.time / spinPeriod * 360f, 0f) * new Vector3(cameraRingPos.x, cameraRingPos.y, 0f);
			camera2.transform.forward = cameraTarget.position - camera2.transform.position;
		}
	}

	IEnumerator doAnimation()
	{
		canvasPlayer.gameObject.SetActive(false);
		canvasUK.gameObject.SetActive(false);
		canvasJob.gameObject.SetActive(false);

		script = TextManager.endings.GetList(scriptKey).ToArray();

		yield return new WaitForSeconds(2f);

		// Every canvas is hidden first, so only the current line's bubble is shown.
		foreach (var s in script)
		{
			canvasPlayer.gameObject.SetActive(false);
			canvasUK.gameObject.SetActive(false);
			canvasJob.gameObject.SetActive(false);

			bool isBubble = false;
			if (s.StartsWith("[av]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[av]", string.Empty);
				var canvas = canvasPlayer;
				canvas.gameObject.SetActive(true);
				canvas.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
				isBubble = true;
			}
			else if(s.StartsWith("[uk]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[uk]", string.Empty);
				var canvas = canvasUK;
				canvas.gameObject.SetActive(true);
				canvas.GetComponentInChildren<UnityEngine.UI.Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[job]"))
			{
				var canvas = canvasJob;
				canvas.gameObject.SetActive(true);
				isBubble = true;
			}
			else if (s.StartsWith("[camera]"))
			{
				camera1.gameObject.SetActive(false);
				camera2.gameObject.SetActive(true);

				foreach (var b in balls)
				{
					b.setObject(weapons[Random.Range(0, weapons.Length)]);
				}
				franceBall.setObject(franceWeapon);
			}

			float time = Time.realtimeSinceStartup;
			// Bubble lines wait up to 4 unscaled seconds or until a click, whichever comes first.
			while (isBubble && Time.realtimeSinceStartup - time < 4f && !Input.GetMouseButtonDown(0))
			{
				yield return null;
			}

			// The extra frame keeps one click from also ending the next line's wait, since
			// GetMouseButtonDown is true only in the frame of the press.
			yield return null;
		}

		controller.showResult();
		canvasPlayer.gameObject.SetActive(false);
		canvasUK.gameObject.SetActive(false);

		MusicSoundController.playMusic(music, true);
		yield break;
	}

	void OnDrawGizmos()
	{
		// Draws the camera path and both spawn rings as 24-segment circles in the editor.
		for (int i = 0; i < 24; i++)
		{
			Vector3 v1 = Quaternion.Euler(0f, 360f * i / 24f, 0f) * new Vector3(0f, cameraRingPos.y, cameraRingPos.x);
			Vector3 v2 = Quaternion.Euler(0f, 360f * (i + 1) / 24f, 0f) * new Vector3(0f, cameraRingPos.y, cameraRingPos.x);
			Gizmos.DrawLine(v1, v2);
		}

		for (int i = 0; i < 24; i++)
		{
			Vector3 v1 = Quaternion.Euler(0f, 360f * i / 24f, 0f) * new Vector3(0f, 0f, firstRingRadius);
			Vector3 v2 = Quaternion.Euler(0f, 360f * (i + 1) / 24f, 0f) * new Vector3(0f, 0f, firstRingRadius);
			Gizmos.DrawLine(v1, v2);
		}

		for (int i = 0; i < 24; i++)
		{
			Vector3 v1 = Quaternion.Euler(0f, 360f * i / 24f, 0f) * new Vector3(0f, 0f, secondRingRadius);
			Vector3 v2 = Quaternion.Euler(0f, 360f * (i + 1) / 24f, 0f) * new Vector3(0f, 0f, secondRingRadius);
			Gizmos.DrawLine(v1, v2);
		}
	}

	void OnDestroy()
	{
		// The balls were instantiated without a parent, so they are destroyed explicitly here.
		foreach (var b in balls)
		{
			Destroy(b.gameObject);
		}
		Destroy(franceBall.gameObject);
	}
}
