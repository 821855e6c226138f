/*
 * Static audio service that lazily creates one persistent GameObject and adds a separate
 * AudioSource to it for each music track or sound effect. Both volume levels are saved in
 * PlayerPrefs. init reads the saved volumes only when it creates that object, so a volume read
 * before instance is first used returns the default 1.
 */
using UnityEngine;
using DG.Tweening;

public class MusicSoundController {

	private static GameObject _instance;
	public static GameObject instance {
		get {
			if(_instance==null) {
				init();
			}
			return _instance;
		}
	}

	private static float _soundVolume = 1f;
	public static float soundVolume { 
		get {
			return _soundVolume;
		}
		set {
			_soundVolume = value;
			PlayerPrefs.SetFloat("soundVolume", value);
		}
	}

	private static float _musicVolume = 1f;
	public static float musicVolume  { 
		get {
			return _musicVolume;
		}
		set {
			if(value == 0f) {
				currentMusic.Stop();
			}
			else {
				if(!currentMusic.isPlaying) {
					currentMusic.Play();
				}
				currentMusic.volume = value;
			}
			_musicVolume = value;
			PlayerPrefs.SetFloat("musicVolume", value);
		}
	}
	
	public static void init() {
		if(_instance==null) {
			_instance = new GameObject("[sound]");
			GameObject.DontDestroyOnLoad(_instance);

			_soundVolume = PlayerPrefs.GetFloat("soundVolume", 1f);
			_musicVolume = PlayerPrefs.GetFloat("musicVolume", 1f);
		}
	}

	private static AudioSource currentMusic;
	private static AudioClip currentMusicClip;

	public static void playMusic(AudioClip clip, bool loop = true) {
		if(currentMusicClip == clip) {
			return;
		}
		currentMusicClip = clip;
		{
			if(currentMusic) {
				DOTween.Kill(currentMusic);
				AudioSource old = currentMusic;
				// The old source fades to silence over a duration equal to its current volume in
				// seconds, so a volume of 0.8 fades over 0.8 s, and is then destroyed. The new
				// source fades in the same way.
				currentMusic.DOFade(0, currentMusic.volume).OnComplete(() => GameObject.Destroy(old));
			}
			AudioSource source = instance.AddComponent<AudioSource>();
			source.volume = 0;
			source.DOFade(_musicVolume, _musicVolume);
			source.clip = clip;
			source.loop = loop;
			if(_musicVolume > 0) source.Play();

			currentMusic = source;
		}
	}

	public static AudioSource playSound(AudioClip clip, float volume = 1) {
		if(_soundVolume > 0) {
			AudioSource source = instance.AddComponent<AudioSource>();
			source.volume = _soundVolume * volume;
			source.clip = clip;
			source.Play();
			// Each effect gets its own source, which is removed once the clip length has elapsed.
			GameObject.Destroy(source, clip.length);
			return source;
		}
		return null;
	}
}
