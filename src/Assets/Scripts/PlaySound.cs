/*
 * Plays its clip through MusicSoundController on enable, on start, or both, as the two flags set.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip clip;
	public bool whenEnable;
	public bool whenStart = true;

	void OnEnable() {
		if(whenEnable) {
			MusicSoundController.playSound(clip);
		}
	}
	void Start() {
		if(whenStart) {
			MusicSoundController.playSound(clip);
		}
	}
}
