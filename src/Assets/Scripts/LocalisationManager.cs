using System.Collections.Generic;
using UnityEngine;

// The localisation service: the texts of the registered LocalisedTexts come from the general text pack; the voice
// records prepared in LocalizationLibrary are played here.
public class LocalisationManager {
	public static LocalisationManager Instance = new LocalisationManager();

	List<LocalisedText> texts = new List<LocalisedText>();
	static Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();

	public void RegisterText(LocalisedText text) {
		if (!texts.Contains(text)) texts.Add(text);
	}

	public void SetText(LocalisedText text) {
		if (TextManager.general.HasList(text.textKey)) text.text.text = TextManager.general.GetOne(text.textKey);
	}

	public void UnregisterText(LocalisedText text) {
		texts.Remove(text);
	}

	public static void Play(string key) {
		sources[key] = MusicSoundController.playSound(LocalizationLibrary.GetRecord(key) as AudioClip);
	}

	public static AudioSource GetAudioSource(string key) {
		return sources[key];
	}
}
