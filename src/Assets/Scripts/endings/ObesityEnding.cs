/*
 * Plays an ending dialogue among a US ball, a Swiss ball and the player's avatar across two camera
 * and canvas setups, ending on a black screen and the results. Awake sets the avatar's face to sad
 * and shows only the first camera and canvas. startAnimation starts the music and doAnimation,
 * which maps tagged script lines to speech bubbles and switches to the second setup on "[camera]".
 * Update scrolls the heartBeat textures every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObesityEnding : EndingBase
{
	public CountryBallBackground countryUS;
	public CountryBallBackground countrySwiss;
	public CountryBallBackground countryAvatar;
	public Camera camera1;
	public Canvas canvas1;
	public GameObject text1BubbleUS;
	public GameObject text1BubbleSwiss;
	public GameObject text1BubbleAvatar;
	public Camera camera2;
	public Canvas canvas2;
	public GameObject text2BubbleSwiss;
	public GameObject text2BubbleAvatar;
	public Texture2D faceSad;
	public Texture2D faceWorry;
	public Renderer[] heartBeat;
	public GameObject black;

	void Awake()
	{
		// Setting both the current and default face to sad here keeps the avatar sad until the
		// camera switch.
		setAvatar(countryAvatar);

		camera1.gameObject.SetActive(true);
		canvas1.gameObject.SetActive(true);
		text1BubbleUS.gameObject.SetActive(false);
		text1BubbleSwiss.gameObject.SetActive(false);
		text1BubbleAvatar.gameObject.SetActive(false);
		camera2.gameObject.SetActive(false);
		canvas2.gameObject.SetActive(false);
		text2BubbleSwiss.gameObject.SetActive(false);
		text2BubbleAvatar.gameObject.SetActive(false);
		countryAvatar.setFace(faceSad);
		countryAvatar.setDefaultFace(faceSad);
		black.SetActive(false);
	}

	public override void startAnimation(GameOverController controller)
	{
		base.startAnimation(controller);
		MusicSoundController.playMusic(controller.soundLibrary.music, true);
		StartCoroutine("doAnimation");
	}

	IEnumerator doAnimation()
	{
		yield return null;

		script = TextManager.endings.GetList(scriptKey).ToArray();

		yield return new WaitForSeconds(2f);

		int step = 0;
		foreach (var s in script)
		{
			bool isBubble = false;

			// Every bubble is hidden at the start of each line, so only the current speaker's
			// bubble shows.
			text1BubbleUS.gameObject.SetActive(false);
			text1BubbleSwiss.gameObject.SetActive(false);
			text1BubbleAvatar.gameObject.SetActive(false);
			text2BubbleSwiss.gameObject.SetActive(false);
			text2BubbleAvatar.gameObject.SetActive(false);

			if (s.StartsWith("[av]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[av]", string.Empty);
				// step chooses the first or second setup's bubble for the avatar and the Swiss
				// ball.
				var bubble = step == 0 ? text1BubbleAvatar : text2BubbleAvatar;
				bubble.SetActive(true);
				bubble.GetComponentInChildren<Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[us]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[us]", string.Empty);
				// The US ball has a bubble only in the first setup, so this branch always uses
				// text1BubbleUS.
				var bubble = text1BubbleUS;
				bubble.SetActive(true);
				bubble.GetComponentInChildren<Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[sw]"))
			{
				MusicSoundController.playSound(controller.soundLibrary.talk, 1f);
				string text = s.Replace("[sw]", string.Empty);
				var bubble = step == 0 ? text1BubbleSwiss : text2BubbleSwiss;
				bubble.SetActive(true);
				bubble.GetComponentInChildren<Text>().text = text;
				isBubble = true;
			}
			else if (s.StartsWith("[camera]"))
			{
				camera1.gameObject.SetActive(false);
				canvas1.gameObject.SetActive(false);
				camera2.gameObject.SetActive(true);
				canvas2.gameObject.SetActive(true);

				// After the switch, step 1 sends speech to the second setup. The face turns to
				// worry one second later, with the default face updated too so it stays.
				step = 1;
				yield return new WaitForSeconds(1f);
				countryAvatar.setFace(faceWorry);
				countryAvatar.setDefaultFace(faceWorry);
				yield return new WaitForSeconds(1f);
			}

			if (isBubble)
			{
				// Only bubble lines wait, for up to 4 unscaled seconds or until a click.
				float t = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - t < 4f && !Input.GetMouseButtonDown(0))
				{
					yield return null;
				}
			}

			// The extra frame stops one click from ending two lines.
			yield return null;
		}

		text2BubbleSwiss.gameObject.SetActive(false);
		text2BubbleAvatar.gameObject.SetActive(false);
		// The black overlay is shown before the results appear.
		black.SetActive(true);

		controller.showResult();
		yield break;
	}

	void Update()
	{
		foreach (var r in heartBeat)
		{
			// The x offset grows by the frame's elapsed time, so after 0.5 s it has advanced by
			// 0.5, scrolling the texture one unit per second.
			var v = r.material.mainTextureOffset;
			v.x = v.x + Time.deltaTime;
			r.material.mainTextureOffset = v;
		}
	}
}
