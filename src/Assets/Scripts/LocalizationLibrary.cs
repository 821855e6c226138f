using System.Collections.Generic;
using UnityEngine;

// The voice records of the localised keys (Resources "voice/<key>"), prepared before they are played.
public static class LocalizationLibrary {
	static Dictionary<string, AudioClip> records = new Dictionary<string, AudioClip>();

	public static void PostpareAudio(string key) {
		records[key] = Resources.Load<AudioClip>("voice/" + key);
	}

	public static AudioSource PostpareAudio(this AudioSource source, string key) {
		PostpareAudio(key);
		source.clip = records[key];
		return source;
	}

	public static void ResetAudio() {
		records.Clear();
	}

	public static Object GetRecord(string key) {
		return records.ContainsKey(key) ? records[key] : null;
	}
}
