using UnityEngine;

// Shown by GameController.onPauseTap; the game stands still while it is open.
public class PausePanel : MonoBehaviour {
	public string menuScene;

	void OnEnable(){
		Time.timeScale = 0f;
	}

	void OnDisable(){
		Time.timeScale = 1f;
	}

	public void onResumeTap(){
		gameObject.SetActive (false);
		GameController.instance.onResumeTap ();
	}

	public void onHomeTap(){
		SceneTransition.LoadSceneWithTransition (menuScene);
	}
}
