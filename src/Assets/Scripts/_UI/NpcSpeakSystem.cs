using UnityEngine;

// Speech of the characters on the planet: each line is a CountryOnEarthTextBubble made under root, which fades
// away by itself. Balls and icons speak on the left side, countrySpeak on the right.
public class NpcSpeakSystem : MonoBehaviour {
	public CountryOnEarthTextBubble bubbleSource;
	public Transform root;

	CountryOnEarthTextBubble createBubble(){
		var bubble = Instantiate (bubbleSource);
		bubble.transform.SetParent (root, false);
		return bubble;
	}

	public void talk(Texture icon, string text){
		createBubble ().speak (icon, text);
	}

	// A random line of the crisis's text pack under key, said by the ball.
	public void talk(CountryBall speaker, CrisisData crisis, string key){
		var list = TextManager.GetList (crisis.name, key);
		if (list.Count == 0)
			return;
		createBubble ().speak (speaker, list [Random.Range (0, list.Count)]);
	}

	public void countrySpeak(Texture portrait, string text){
		var bubble = createBubble ();
		bubble.gameObject.SetActive (true);
		bubble.leftRoot.SetActive (false);
		bubble.rightRoot.SetActive (true);
		bubble.rightProfile.uniqueProfile.gameObject.SetActive (true);
		bubble.rightProfile.uniqueProfile.texture = portrait;
		bubble.rightProfile.ball.SetActive (false);
		bubble.rightProfile.line.SetActive (false);
		bubble.rightText.text = text;
	}
}
