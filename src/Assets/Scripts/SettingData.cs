/*
 * Player settings as properties with no backing fields: each get reads PlayerPrefs and each set
 * writes at once, so every SettingData instance sees the same values.
 */
using UnityEngine;

// The player's settings; each one is kept in PlayerPrefs as soon as it is set.
public class SettingData {
	public enum ControlType {
		AxisBased,
		PointBased,
		FixedAxis,
	}

	/// <summary>
	/// Stored as the enum's int; an unset key reads 0, which is AxisBased.
	/// </summary>
	public ControlType controlType { get { return (ControlType)PlayerPrefs.GetInt("controlType"); } set { PlayerPrefs.SetInt("controlType", (int)value); } }
	public bool skipTutor { get { return getBool("skipTutor"); } set { setBool("skipTutor", value); } }
	public bool downgradeGraphic { get { return getBool("downgradeGraphic"); } set { setBool("downgradeGraphic", value); } }
	public bool everyPlayEnabled { get { return getBool("everyPlayEnabled"); } set { setBool("everyPlayEnabled", value); } }
	public bool disableCensorship { get { return getBool("disableCensorship"); } set { setBool("disableCensorship", value); } }
	public bool openingPlayed { get { return getBool("openingPlayed"); } set { setBool("openingPlayed", value); } }
	public string selectedGameMode { get { return PlayerPrefs.GetString("selectedGameMode"); } set { PlayerPrefs.SetString("selectedGameMode", value); } }

	/// <summary>
	/// Stored as 1 or 0; an unset key reads false.
	/// </summary>
	static bool getBool(string key) {
		return PlayerPrefs.GetInt(key) == 1;
	}

	static void setBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}
}
