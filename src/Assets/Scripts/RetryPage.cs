using UnityEngine;
using UnityEngine.SceneManagement;

// The page between two games: its retry button plays the scene again, its home button goes to the menu.
public class RetryPage : MonoBehaviour {
	public GameObject mainPage;
	public GameObject retryButton;
	public GameObject homeButton;

	void Awake() {
		retryButton.GetComponent<BasicButton>().onClick += onRetry;
		homeButton.GetComponent<BasicButton>().onClick += onHome;
	}

	public void setRetry(GameObject page) {
		gameObject.SetActive(true);
		page.SetActive(true);
	}

	public void onRetry() {
		LayerTransitioner.transTo(SceneManager.GetActiveScene().name, 0, 0.6f);
	}

	public void onHome() {
		LayerTransitioner.transTo("menu", 0, 0.6f);
	}
}
