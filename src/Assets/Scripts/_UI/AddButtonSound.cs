/*
 * Plays one shared click sound whenever any child Button under this object is clicked.
 */
using UnityEngine;

public class AddButtonSound : MonoBehaviour {

	public AudioClip sound;

	// Use this for initialization
	void Start () {
		foreach(var button in GetComponentsInChildren<UnityEngine.UI.Button>()){
			button.onClick.AddListener(onTap);
		}
	}

	void onTap(){
		MusicSoundController.playSound (sound, 1f);
	}
}
