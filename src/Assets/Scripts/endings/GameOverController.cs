using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
		scoreText.text = TempData.current.scoreRecord.ToString("000000");
		int seconds = (int)TempData.current.timeRecord;
		timeText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}
}
