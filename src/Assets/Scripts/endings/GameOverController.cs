using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

// The "gameover" scene: plays the ending for the reason of the game over, then shows the result of the run.
public class GameOverController : MonoBehaviour
{
	[System.Serializable]
	public class SoundLibrary
	{
		public AudioClip music;
		public AudioClip talk;
	}

	public SoundLibrary soundLibrary;
	// One per MainData.GameOverType, in the enum's order.
	public EndingBase[] endings;
	public GameObject resultPage;
	public Text scoreText;
	public Text timeText;
	public ResultShareSetUp shareSetup;

	protected virtual void Start()
	{
		endings[(int)MainData.gameoverType].startAnimation(this);
	}

	// Called by the ending when it is over. A replay from the gallery goes back to the menu instead.
	public virtual void showResult()
	{
		if (MainData.gameoverPreview) {
			MainData.gameoverPreview = false;
			SceneManager.UnloadSceneAsync("gameover");
			MainData.gameoverPreviewFallback();
			return;
		}
		resultPage.SetActive(true);
		TempData run = TempData.current;
		scoreText.text = run.scoreRecord.ToString("000000");
		int seconds = (int)run.timeRecord;
		timeText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);

		// The totals of every run (the achievements page), each record kept under its own name.
		MainData.gameTime += run.timeRecord;
		MainData.worldPeaceTime += run.worldPeaceRecord;
		MainData.problemSolves += run.crisisFixedRecord;
		MainData.innocentKills += run.innocentKillRecord;
		MainData.earnCoin(run.coinRecord);
		foreach (var field in typeof(TempData).GetFields()) {
			if (field.FieldType == typeof(int)) ObscuredPrefs.SetInt(field.Name, ObscuredPrefs.GetInt(field.Name) + (int)field.GetValue(run));
		}
		MainData.unlockContent(MainData.gameoverType.ToString());
	}

	public void onRetryTap()
	{
		string mode = MainData.settingData.selectedGameMode;
		SceneTransition.LoadSceneWithTransition(string.IsNullOrEmpty(mode) ? "MainScene" : mode);
	}

	public void onHomeTap()
	{
		SceneTransition.LoadSceneWithTransition("menu");
	}

	public void onShareTap()
	{
		shareSetup.Render(TempData.current.scoreRecord, image => Debug.Log("share image " + image.width + "x" + image.height));
	}
}
