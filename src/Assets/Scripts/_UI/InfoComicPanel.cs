/*
 * A comic-style help panel that pauses the game while it is visible. show loads a Data entry and
 * starts at its first image; the tap handlers step through the images without going past either
 * end and redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoComicPanel : MonoBehaviour {

	public Text title;
	public Text instruction;
	public Image image;
	public GameObject comicArea;
	public Image iconImage;
	[System.Serializable]
	public class Data {
		public string title;
		public Sprite[] images;
		[TextArea(3,16)]
		public string text;
		public Sprite icon;
	}
	private Data current;
	private int currentImage;

	void OnEnable(){
		// Enabling freezes game time; disabling restores normal speed.
		Time.timeScale = 0f;
	}

	void OnDisable(){
		Time.timeScale = 1f;
	}

	public void show(Data data){
		gameObject.SetActive (true);
		current = data;
		currentImage = 0;
		updateDisplay ();
	}

	public void updateDisplay(){
		comicArea.gameObject.SetActive (true);
		// The icon sprite is assigned but its image stays hidden.
		iconImage.gameObject.SetActive (false);
		iconImage.sprite = current.icon;
		// An entry with no images shows no sprite; onNextTap then keeps index 0, since 0 < -1
		// fails.
		if(current.images.Length == 0){
			image.sprite = null;
		} else {
			image.sprite = current.images [currentImage];
		}
		instruction.text = current.text + "\n\n";
		title.text = current.title;
	}

	public void onLastTap(){
		if(currentImage > 0){
			currentImage --;
		}
		updateDisplay ();
	}

	public void onNextTap(){
		if(currentImage < current.images.Length - 1){
			currentImage ++;
		}
		updateDisplay ();
	}

	public void onExitTap(){
		gameObject.SetActive (false);
	}
}
