/*
 * Fills the achievement screen's texts once at start from MainData statistics and stored counters,
 * using each Text's authored content as its format template. The timer and counter labels come in
 * two sets, normal and iOS, that receive the same values, and onTapIn shows the normal set and
 * hides the iOS one.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class MenuAchievementController : MonoBehaviour {
	public GameObject normalRoot;
	
	public Text timer;
	string timerOriTest;

	public Text counter;
	string counterOriText;

	public GameObject iosRoot;
	public Text timerIOS;
	string timerIOSOriTest;

	public Text counterIOS;
	string counterIOSOriText;

	public Text tapUse;
	public Text droneUse;
	public Text minigunUse;
	public Text nukeUse;

	[System.Serializable]
	public class ReplaceItem {
		public Text target;
        public string key;
		public string original = "{0}";	
	}

	public ReplaceItem[] replaceList;

	// Use this for initialization
	void Start () {
		// Authored texts are saved first because they serve as format strings with {0} and {1}
		// placeholders.
		this.timerOriTest = this.timer.text;
		this.counterOriText = this.counter.text;

		this.timerIOSOriTest = this.timerIOS.text;
		this.counterIOSOriText = this.counterIOS.text;

		// Divides by 60 and keeps one decimal, so a value of 150 shows as 2.5.
		this.timer.text = string.Format(this.timerOriTest, (MainData.gameTime/60f).ToString("0.0"), (MainData.worldPeaceTime / 60f).ToString("0.0"));
		this.counter.text = string.Format(this.counterOriText, MainData.problemSolves.ToString(), MainData.innocentKills.ToString());

		this.timerIOS.text = string.Format(this.timerIOSOriTest, (MainData.gameTime/60f).ToString("0.0"), (MainData.worldPeaceTime / 60f).ToString("0.0"));
		this.counterIOS.text = string.Format(this.counterIOSOriText, MainData.problemSolves.ToString(), MainData.innocentKills.ToString());

		foreach(ReplaceItem item in this.replaceList) {
			// A missing key reads as 0, and the value replaces every occurrence of original in the
			// text.
			string value = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(item.key, 0).ToString();

			item.target.text = item.target.text.Replace(item.original, value);
		}
	}
	
	void OnValidate() {
		foreach(ReplaceItem item in this.replaceList) {
			if (item.original == string.Empty) {
				item.original = "{0}";
			}
		}
	}
	
	public void onTapIn() {
		this.normalRoot.SetActive(true);
		this.iosRoot.SetActive(false);
	}
}
