/*
 * Loads the game's asset lists from Resources folders and the player's saved profile before the
 * first scene, then starts the text manager. Unlock and selection lists are kept in PlayerPrefs as
 * comma-joined asset names and rebuilt by matching those names against the loaded lists, so load
 * must run before any unlock, save or random pick. Counters and flags have no backing fields:
 * every get reads PlayerPrefs (coins read ObscuredPrefs) and every set writes at once. Random
 * picks of locked items, decorations and equipment for country balls, and a daily cap on rewarded
 * ads, work on the same lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// The game's data lists and the saved profile (PlayerPrefs / ObscuredPrefs).
public class MainData {
	public enum GameOverType {
		Normal,
		NotEnoughPopulation,
		PlayerDamageTooMuch,
		TooDepressive,
		Obesity,
		Emu,
		WallDestroy,
		YouKillUS,
	}

	/// <summary>
	/// Asset name of the country that is unlocked and used as avatar when nothing is saved yet.
	/// </summary>
	public const string defaultCountry = "united_state_america";
	/// <summary>
	/// Weapon asset names selected on a fresh profile; names that match no loaded weapon are
	/// dropped by loadList.
	/// </summary>
	public const string defaultWeapons = "tap,nuclear,sniper";
	public const int dailyMovieLimit = 5;

	public static List<CountryData> countryList;
	public static List<CountryData> countryExtraList;
	public static List<ObjectData> decorationAllList;
	public static List<ObjectData> decorationList;
	public static List<ObjectData> equipmentList;
	public static List<PlayerWeaponData> weaponList;

	/// <summary>
	/// Rebuilt from PlayerPrefs by load; each unlock function adds to its list and then rewrites
	/// that list's whole key.
	/// </summary>
	public static List<CountryData> countryUnlockedList;
	public static List<ObjectData> decorationUnlockedList;
	public static List<PlayerWeaponData> weaponUnlockedList;
	public static List<string> unlockedGameModes;
	public static List<string> contentUnlockedList;
	public static List<PlayerWeaponData> weaponSelectedList;

	/// <summary>
	/// Null when the saved name matches no loaded country; saveSelectedAvatar reads its name, so it
	/// must be set before saving.
	/// </summary>
	public static CountryData avatarCountry;
	public static ObjectData avatarDecoration;

	public static SettingData settingData = new SettingData();
	public static GameOverType gameoverType;
	public static bool developMode;
	public static bool gameoverPreview;
	public static Action gameoverPreviewFallback;
	public int stage;

	public static ObscuredInt coins { get { return ObscuredPrefs.GetInt("coins"); } set { ObscuredPrefs.SetInt("coins", value); } }
	public static float gameTime { get { return PlayerPrefs.GetFloat("gameTime"); } set { PlayerPrefs.SetFloat("gameTime", value); } }
	public static float worldPeaceTime { get { return PlayerPrefs.GetFloat("worldPeaceTime"); } set { PlayerPrefs.SetFloat("worldPeaceTime", value); } }
	public static int problemSolves { get { return PlayerPrefs.GetInt("problemSolves"); } set { PlayerPrefs.SetInt("problemSolves", value); } }
	public static int innocentKills { get { return PlayerPrefs.GetInt("innocentKills"); } set { PlayerPrefs.SetInt("innocentKills", value); } }
	/// <summary>
	/// Kept as a tick count in a string; a missing key parses "0", which gives DateTime.MinValue.
	/// </summary>
	public static DateTime newsNotificationDate {
		get { return new DateTime(long.Parse(PlayerPrefs.GetString("newsNotificationDate", "0"))); }
		set { PlayerPrefs.SetString("newsNotificationDate", value.Ticks.ToString()); }
	}

	/// <summary>
	/// Runs before the first scene loads, so the lists and texts are ready before any scene object
	/// starts.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void init() {
		load();
		TextManager.init();
	}

	// Loads the data lists from Resources and the saved profile on them.
	public static void load() {
		// Each list holds every asset of its type under that Resources folder; decorationList
		// keeps only ObjectType.Decoration entries, while unlocks and the avatar use
		// decorationAllList.
		countryList = Resources.LoadAll<CountryData>("country").ToList();
		countryExtraList = Resources.LoadAll<CountryData>("countryExtra").ToList();
		decorationAllList = Resources.LoadAll<ObjectData>("decoration").ToList();
		decorationList = decorationAllList.FindAll(d => d.objectType == ObjectData.ObjectType.Decoration);
		equipmentList = Resources.LoadAll<ObjectData>("equipment").ToList();
		weaponList = Resources.LoadAll<PlayerWeaponData>("playerWeapon").ToList();

		// A fresh value of "" yields an empty list because empty entries are removed;
		// defaultWeapons yields three names.
		countryUnlockedList = loadList("countryUnlocked", allCountries(), defaultCountry);
		decorationUnlockedList = loadList("decorationUnlocked", decorationAllList, "");
		weaponUnlockedList = loadList("weaponUnlocked", weaponList, "");
		unlockedGameModes = names("unlockedGameModes", "");
		contentUnlockedList = names("contentUnlocked", "");
		weaponSelectedList = loadList("weaponSelected", weaponList, defaultWeapons);
		loadSelectedAvatar();
	}

	static List<CountryData> allCountries() {
		return countryList.Concat(countryExtraList).ToList();
	}

	static List<string> names(string key, string fresh) {
		// Example: "a,,b" splits into ["a", "b"], as RemoveEmptyEntries drops the empty middle
		// entry.
		return PlayerPrefs.GetString(key, fresh).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
	}

	static List<T> loadList<T>(string key, List<T> all, string fresh) where T : Object {
		// Each saved name is looked up by asset name; unknown names become null and are filtered
		// out, and a name saved twice gives the same object twice.
		return names(key, fresh).Select(n => all.Find(o => o.name == n)).Where(o => o != null).ToList();
	}

	static void saveList<T>(string key, List<T> list) {
		// Objects are written by their asset name and strings as they are, which is the form
		// loadList and names read back.
		PlayerPrefs.SetString(key, string.Join(",", list.Select(o => o is Object ? (o as Object).name : o as string)));
	}

	/// <summary>
	/// Keeps the list's order and adds only items not already in it; the key is rewritten even when
	/// nothing was added.
	/// </summary>
	static void unlock<T>(string key, List<T> list, IEnumerable<T> items) {
		foreach (T item in items) {
			if (!list.Contains(item)) list.Add(item);
		}
		saveList(key, list);
	}

	public static void unlockCountry(CountryData data) { unlock("countryUnlocked", countryUnlockedList, new[] { data }); }
	public static void unlockDecoration(ObjectData data) { unlock("decorationUnlocked", decorationUnlockedList, new[] { data }); }
	public static void unlockWeapon(PlayerWeaponData data) { unlock("weaponUnlocked", weaponUnlockedList, new[] { data }); }
	public static void unlockGameMode(string sceneName) { unlock("unlockedGameModes", unlockedGameModes, new[] { sceneName }); }
	public static void unlockContent(string content) { unlock("contentUnlocked", contentUnlockedList, new[] { content }); }
	/// <summary>
	/// allCountries joins the main and extra lists, so this also unlocks the extra countries.
	/// </summary>
	public static void unlockAllCountrys() { unlock("countryUnlocked", countryUnlockedList, allCountries()); }
	public static void unlockAllDecorations() { unlock("decorationUnlocked", decorationUnlockedList, decorationAllList); }
	public static void unlockAllWeapons() { unlock("weaponUnlocked", weaponUnlockedList, weaponList); }

	public static void earnCoin(int value) {
		// Reads the stored value, adds and writes it back; a negative value spends coins.
		coins += value;
	}

	public static void saveSelectedWeapons() {
		saveList("weaponSelected", weaponSelectedList);
	}

	public static void loadSelectedAvatar() {
		string country = PlayerPrefs.GetString("avatarCountry", defaultCountry);
		string decoration = PlayerPrefs.GetString("avatarDecoration");
		// Both lookups go by asset name; the country is searched in the main and extra lists
		// together.
		avatarCountry = allCountries().Find(c => c.name == country);
		avatarDecoration = decorationAllList.Find(d => d.name == decoration);
	}

	public static void saveSelectedAvatar() {
		PlayerPrefs.SetString("avatarCountry", avatarCountry.name);
		PlayerPrefs.SetString("avatarDecoration", avatarDecoration == null ? "" : avatarDecoration.name);
	}

	/// <summary>
	/// One key per crisis name; only the value 1, written by markShownTutor, counts as shown.
	/// </summary>
	public static bool didShowTutor(string crisis) {
		return PlayerPrefs.GetInt("tutor_" + crisis) == 1;
	}

	public static void markShownTutor(string crisis) {
		PlayerPrefs.SetInt("tutor_" + crisis, 1);
	}

	// Counts a rewarded ad for today; false when today's limit is reached.
	public static bool RegisteradMovieTimes() {
		// The local date as text; when the stored date differs, the count starts again at 0.
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		int times = PlayerPrefs.GetString("movieDate") == today ? PlayerPrefs.GetInt("movieTimes") : 0;
		// With the limit of 5: a stored 4 becomes 5 and returns true, and the next call the same
		// day sees 5 and returns false.
		if (times >= dailyMovieLimit) return false;
		PlayerPrefs.SetString("movieDate", today);
		PlayerPrefs.SetInt("movieTimes", times + 1);
		return true;
	}

	public static CountryData getRandomLockedCountry() {
		// Returns null once every country, main and extra, is unlocked.
		return randomOf(allCountries().FindAll(c => !countryUnlockedList.Contains(c)));
	}

	public static ObjectData getRandomLockedHat() {
		return randomOf(decorationAllList.FindAll(d => !decorationUnlockedList.Contains(d)));
	}

	static T randomOf<T>(List<T> list) where T : class {
		// The int Range excludes its maximum, so the index runs from 0 to Count - 1; an empty list
		// gives null.
		return list.Count == 0 ? null : list[Random.Range(0, list.Count)];
	}

	public static void setRandomDecorationOnCountry(CountryBall ball) {
		// Passes null when no decoration asset is loaded.
		ball.setObject(randomOf(decorationList));
	}

	// A country's own equipment (each with its chance) before the common ones.
	public static void setRandomEquipmentOnCountry(CountryBall ball) {
		// A country's own entry is tried first: one entry is picked uniformly and kept with its
		// chance, so with 2 entries at chance 0.3 each, that entry is used 15% of the time.
		CountryData.Equipment[] equips = ball.getCountry().equips;
		if (equips != null && equips.Length > 0) {
			CountryData.Equipment equip = equips[Random.Range(0, equips.Length)];
			if (Random.value < equip.chance) {
				ball.setObject(equip.data);
				return;
			}
		}
		// Reached when the country has no entries or the chance roll fails; a common equipment is
		// then picked.
		ball.setObject(randomOf(equipmentList));
	}

	/// <summary>
	/// Kept in memory only, unlike wallOpened below, which is saved in PlayerPrefs.
	/// </summary>
	public static List<BonusScoreType> bonusScores = new List<BonusScoreType>();
	public static bool wallOpened { get { return PlayerPrefs.GetInt("wallOpened") == 1; } set { PlayerPrefs.SetInt("wallOpened", value ? 1 : 0); } }
	public static void addToList<T>(List<T> list, T item) { if (!list.Contains(item)) list.Add(item); }
}
