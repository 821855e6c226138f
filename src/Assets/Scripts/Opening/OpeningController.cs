/*
 * Runs the opening cutscene as one coroutine. It blocks UI, hides the actors, fades in from black,
 * starts the music, and after 1.5 s enables the camera and builds a DOTween sequence. That
 * sequence raises MainData's stage from 2 to 4 while staging the spotlight, the chair spin and the
 * ball popping in. It then shows a speech bubble with text or a voice line chosen by time zone and
 * system language, and finally loads nextScene after a delay sized to the voice clip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpeningController : MonoBehaviour {
	public CountryBallBackground usa;
	public Transform chair;
	public Camera mainCamera;
	public Text speakText;
	public GameObject speakRoot;
	public SoundLibrary soundLibrary;
	public string nextScene; 

	public GameObject cigar;
	
	public string speakKey = "opening";
	public string speakIosKey = "opening_ios";

	IEnumerator Start() {
		///// init /////
		this.PostEvent(EventID.UIBLOCK_ADD);
		mainCamera.gameObject.SetActive(false);
		// stage starts at 1 here and is raised at each step of the sequence below.
		Data<MainData>.current.stage = 1;
		usa.gameObject.SetActive(false);
		speakRoot.SetActive(false);
		cigar.SetActive(false);

		///// black screen /////
		BlackScreenController.blackIn(1, null);


		///// start opening /////
		MusicSoundController.playMusic(soundLibrary.music);

		yield return new WaitForSeconds(1.5f);

		mainCamera.gameObject.SetActive(true);
		// UI input stays blocked through the whole 1.5 s wait between these two events.
		this.PostEvent(EventID.UIBLOCK_REMOVE);


		///// funny intro /////
		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(1.5f);
		seq.AppendCallback(()=>{
			MusicSoundController.playSound(soundLibrary.spotlight);
			Data<MainData>.current.stage = 2;
			mainCamera.transform.localPosition = new Vector3(-6.35f, 1.96f, -10);
		});
		seq.AppendInterval(0.5f);
		seq.AppendCallback(()=>{
			MusicSoundController.playSound(soundLibrary.chairSpin);
			chair.localEulerAngles = new Vector3(0, 120, 0);
			Data<MainData>.current.stage = 3;
			usa.transform.localPosition = new Vector3(0, -15.8f, 0);
			usa.gameObject.SetActive(true);
			usa.transform.localScale = Vector3.zero;
			usa.transform.DOScale(1, 0.2f);
			cigar.SetActive(true);
		});


		///// call action after animation done /////
		seq.AppendInterval(2.5f);
		seq.AppendCallback(()=>{
			Data<MainData>.current.stage = 4;

			MusicSoundController.playSound(soundLibrary.chatBubble);
			
			//SPEAK
			speakRoot.SetActive(true);

			//In China
			if(System.TimeZoneInfo.Local.ToString().Contains("China")) {
				speakText.text = "読んで・・呼んで・・";

				//bind
				CountryBallSkeleton skeleton = usa.currentSkeleton;
				// The material is cloned before its color is cleared, so the shared material asset
				// stays unchanged.
				skeleton.renderer.material = Object.Instantiate(skeleton.renderer.material);
				skeleton.renderer.material.color = Color.clear;
				usa.renderer.material.DOColor(Color.white, 0.2f);
			}
			else {
				//In English
				if(SystemLanguage.English == Application.systemLanguage) {
					LocalizationLibrary.PostpareAudio(speakKey);
					LocalisationManager.Play(speakKey);

					//bindingt
					LocalizationLibrary.ResetAudio();
					AudioSource audio = LocalisationManager.GetAudioSource(speakKey).PostpareAudio(speakKey);
					audio.pitch = 1;
				}
				//In Other language
				else {
					LocalizationLibrary.PostpareAudio(speakIosKey);
					LocalisationManager.Play(speakIosKey);
				}
				//bind
				CountryBallSkeleton skeleton = usa.currentSkeleton;
				skeleton.renderer.material = Object.Instantiate(skeleton.renderer.material);
				skeleton.renderer.material.color = Color.clear;
				usa.renderer.material.DOColor(Color.white, 0.2f); 
			}
		});

		///// Scene change /////
		float delayTime = 9f;
		
		// The delay is 3 s in China time zones. Otherwise it is the recorded voice length plus 4
		// s, so a 5 s clip gives 9 s, or 9 s when neither record exists. It is worked out while
		// the sequence is built, before the callbacks above run.
		if(System.TimeZoneInfo.Local.ToString().Contains("China")) {
			delayTime = 3f;
		}
		else if(LocalizationLibrary.GetRecord(speakKey) != null){
			delayTime = (LocalizationLibrary.GetRecord(speakKey) as AudioClip).length + 4;
		}
		else if(LocalizationLibrary.GetRecord(speakIosKey) != null) {
			delayTime = (LocalizationLibrary.GetRecord(speakIosKey) as AudioClip).length + 4;
		}
		seq.AppendInterval(delayTime);
		seq.AppendCallback(()=>{
			SceneTransition.LoadSceneWithTransition(nextScene);
		});
	}
	
	void Update () {
		
	}

	[System.Serializable]
	public class SoundLibrary {
		public AudioClip music;
		public AudioClip spotlight;
		public AudioClip chairSpin;
		public AudioClip chatBubble;
	}
}
