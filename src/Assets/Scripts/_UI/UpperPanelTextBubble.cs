using UnityEngine;
using UnityEngine.UI;

// The speech bubble of the upper panel. The speaker is the USA (or the narrator) or the player's avatar.
public class UpperPanelTextBubble : MonoBehaviour {
	public Text text;
	public GameObject usaSide;
	public GameObject avatarSide;
	private float timer;

	// A duration of -1 keeps the text until the next one. The time is game time, so a pause keeps it up.
	public void showText(string text, bool avatarSpeaks = false, float duration = 4f){
		gameObject.SetActive (true);
		usaSide.SetActive (!avatarSpeaks);
		avatarSide.SetActive (avatarSpeaks);
		this.text.text = text;
		timer = duration;
	}

	public bool isShowingText(){
		return gameObject.activeSelf;
	}

	void Update(){
		if (timer < 0)
			return;
		timer -= Time.deltaTime;
		if (timer <= 0)
			gameObject.SetActive (false);
	}
}
