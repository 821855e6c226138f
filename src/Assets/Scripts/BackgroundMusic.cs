using UnityEngine;

// A piece of background music with its tempo; it plays as its clip.
[System.Serializable]
public class BackgroundMusic {
	public AudioClip clip;
	public float beat = 120;

	public static implicit operator AudioClip(BackgroundMusic music) {
		return music.clip;
	}
}
