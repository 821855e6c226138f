// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs (the library is not available here): saved values kept in
// UnityEngine.PlayerPrefs under the same key, without the encryption.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
		public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	}
}
