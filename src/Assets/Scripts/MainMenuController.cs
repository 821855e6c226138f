using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using XUPorterJSON;
using System;

public class MainMenuController : MonoBehaviour {
	public CountryBallBackground[] avatars;
	public GameObject scrollContent;

	//this pair store the info to control the order of camera viewport between scene preview camera and button
	[System.Serializable]
	public class ButtonScenePair {
		public MainMenuButton button;
		public MenuPage scene;
	}
	
	public ButtonScenePair[] buttonScenePairs;
	
	public Canvas baseUI;
	public GameObject transitionRoot;
	public MainMenuButton transitionView;
	public Camera uiCamera;

	//current button + scene pair
	private ButtonScenePair current;
	
	public CountryData defaultCountry;

	static bool startGame = false;
	
	public System.Action onBackTapHandle;
	
	public AudioClip[] musicList;
    [System.NonSerialized]
    public AudioClip music;

	public UnityEngine.UI.Text versionText;
	public Texture2D shareTest;
	public string kickstarterURL = "https://www.kickstarter.com/projects/example-creator/example-project";
	
	public void OnKickstarterTap() {
		Application.OpenURL(kickstarterURL);
	}
	
	// Use this for initialization
	void Start () {
		
		Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
		AdManager.RequestBanner ();
		
		MainData.loadSelectedAvatar();
		
		foreach(CountryBallBackground bg in this.avatars) {
			bg.setCountry(MainData.avatarCountry);
			bg.setObject(MainData.avatarDecoration);
		}

        // The int Range excludes the upper bound, so every index is valid. An empty musicList
        // throws here.
        music = musicList[UnityEngine.Random.Range(0, musicList.Length)];
		MusicSoundController.playMusic(music, true);
		
		versionText.text = "version:  " + Application.version;

		// Started by name, in the string form of StartCoroutine.
		StartCoroutine("loadNews");
	}

	public NewsPanelV2 newsPanel;
	public string newsAPI;
	System.Collections.IEnumerator loadNews() {
		newsPanel.init();

        WWW www = new WWW(newsAPI);
		yield return www;
		
		// Decodes only when the request has no error. A reply that is not a JSON object also
		// becomes null through "as".
		Hashtable data = (string.IsNullOrEmpty(www.error) ? XUPorterJSON.MiniJSON.jsonDecode(www.text) : null) as Hashtable;
		www.Dispose();
		if(data == null) yield break;

		// A missing or unparsable "date" throws here and ends the coroutine.
		DateTime dataDate = DateTime.Parse(data["date"].ToString());

		DateTime lastShow = MainData.newsNotificationDate;

		//check enable
		if( data["enable"].ToString() == "1" &&
		//check date
			(dataDate > lastShow))
		{
			yield return null;

			newsPanel.tryShow();

			//if it is successfully shown
			while(newsPanel.isShowing == false) {
				yield return null;
			} 

			MainData.newsNotificationDate = DateTime.Now;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		//update each scene pan amount (0 - 1))
		foreach(ButtonScenePair pair in buttonScenePairs) {
			
			//some weird maths... compare with showing camera's reference resolution (on, say, screen), but update the value of camera rendering the scene  
			Rect rect = pair.button.getScreenRect();
			// Example: the value is 0 when the button's top is at the bottom screen edge (y =
			// -height) and 1 when its bottom is at the top edge (y = Screen.height).
			float scrollX = (rect.y + rect.height) / (Screen.height + rect.height);
			
			pair.scene.updateScrollPosition(scrollX);
		}

		// Priority order: the registered back handler first, then closing the open page, and only
		// then quitting.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			if(onBackTapHandle != null) {
				onBackTapHandle();
				return;
			}

			if(current != null) {
				this.onBackTap();
			}
			else {
				Application.Quit();
			}
		}
	}
	
	
	
	public void onPageTap(MenuPage selected) {
		// Cleared first, so a page with no matching pair leaves nothing current.
		this.current = null;
		
		this.transitionRoot.SetActive(true);
		
		//move depth of the pair of button and scene the in-front pair
		foreach(ButtonScenePair pair in buttonScenePairs) {
			if (pair.scene == selected) {
				this.current = pair;
				// Depth 2 draws the chosen scene camera over the others, which are set to 0.
				pair.button.targetCamera.depth = 2;
			} else {
				pair.button.targetCamera.depth = 0;
			}
		}
		
		if (this.current != null) {
			
			//disable the scene background so user do not trigger multiple scene
			this.current.button.enabled = false;
			
			//move the fullscreen camera into the position of selected scene
			this.transitionView.targetCamera = this.current.button.targetCamera;

			transitionView.GetComponent<RectTransform>().position = this.current.button.transform.position;
			// Must be started by name, because onBackTap stops it with StopCoroutine by name.
			this.StartCoroutine("scaleInView");
			
			//tell target camera which object it render is selected
			this.current.scene.SendMessage("onTapIn", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	IEnumerator scaleInView() {
		RectTransform parentTransform = this.transitionRoot.GetComponent<RectTransform>();
		RectTransform viewTransform = transitionView.GetComponent<RectTransform>();
		
		Rect viewRect = viewTransform.rect;
		Vector3 viewPosition;
		float time = 0;
		
		// Centre anchors make sizeDelta equal the real size, so lerping sizeDelta resizes the view
		// directly.
		viewTransform.anchorMin = new Vector2(0.5f, 0.5f);
		viewTransform.anchorMax = new Vector2(0.5f, 0.5f);
		viewTransform.sizeDelta = viewRect.size;
		this.transitionView.transform.position = viewPosition = this.current.button.transform.position;
		
		//step 1: scale to full screen
		Vector3 targetCenter;
		time = 0;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(parentTransform, 
			new Vector2(
				(float) (Screen.width / 2), 
				(float)(Screen.height / 2)),
			this.uiCamera,
			out targetCenter);

        current.button.referenceCamera.ResetProjectionMatrix();

		CanvasGroup group = this.transitionRoot.GetComponent<CanvasGroup> ();
		// Time accumulates frame deltas, giving roughly one second. The Lerp calls clamp time, so
		// any overshoot lands exactly on the target.
		while (time < 1) { 
			time+=Time.deltaTime;
			viewTransform.sizeDelta = Vector2.Lerp(viewRect.size, parentTransform.rect.size, time);
			this.transitionView.transform.position = Vector3.Lerp(viewPosition, targetCenter, time);

			// Shrinks the inset from the default 5 to 0 as the view fills the screen.
			this.transitionView.margin = Mathf.Lerp(5, 0, time);

			group.alpha = 1 - time;

			yield return null;
		}
		
		//tap finished. swtich base ui with transition ui
		this.transitionRoot.gameObject.SetActive(false);
        baseUI.gameObject.SetActive(false);

		yield return null;
	}
	
	
	/// <summary>
	/// Interpolates each of the 16 entries independently. Mathf.Lerp clamps time to 0..1.
	/// </summary>
	public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
	{
		Matrix4x4 ret = new Matrix4x4();
		for (int i = 0; i < 16; i++)
			ret[i] = Mathf.Lerp(from[i], to[i], time);
		return ret;
	}
	
	public void onBackTap() {
		if (this.current != null) {
			//switch back to base ui
			StopCoroutine("scaleInView");
			// The coroutine runs up to its first yield right away, so it captures current before
			// the null below clears it.
			StartCoroutine(this.scaleOutView());
			
			//tell target camera it does not showing
			this.current.scene.SendMessage("onTapOut", SendMessageOptions.DontRequireReceiver);
			
			this.current = null;
		}
	}
	
	IEnumerator scaleOutView() {
		this.transitionRoot.gameObject.SetActive(true);
        baseUI.gameObject.SetActive(true);

		ButtonScenePair pair = this.current;
		
		RectTransform parentTransform = this.transitionRoot.GetComponent<RectTransform>();
		RectTransform viewTransform = transitionView.GetComponent<RectTransform>();
		
		Rect viewRect = viewTransform.rect;
		
		Vector3 viewPosition = this.transitionView.transform.position;
		
		Vector3 targetCenter;
		float time = 0;
		
		
		RectTransformUtility.ScreenPointToWorldPointInRectangle(parentTransform, 
		                                                        new Vector2(
			(float) (Screen.width / 2), 
			(float)(Screen.height / 2)),
		                                                        this.uiCamera,
		                                                        out targetCenter);
		
		
		CanvasGroup group = this.transitionRoot.GetComponent<CanvasGroup> ();
		while (time < 1) { 
			time+= Time.deltaTime;
			// The button's size is re-read each frame, so the view follows it if it changes.
			viewTransform.sizeDelta = Vector2.Lerp(viewRect.size, pair.button.GetComponent<RectTransform>().rect.size , time);
			this.transitionView.transform.position = Vector3.Lerp(viewPosition, pair.button.transform.position, time);
			this.transitionView.margin = Mathf.Lerp(0, 5, time);
			
			group.alpha = time;

			yield return null;
		}
		
		
		//tap finished. swtich base ui with transition ui
		this.transitionRoot.gameObject.SetActive(false);
		
		pair.button.enabled = true;
		// Restores the depth that onPageTap raised to 2.
		pair.button.targetCamera.depth = 0;
	}

	void OnDestroy() {
		AdManager.clearAdRequest ();
	}
}
