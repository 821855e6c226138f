/*
 * Shows a timed speech bubble on the left side with either a country's portrait or a given
 * texture, then fades it out and destroys it. Either speak overload activates the object; Update
 * counts time while active and, once duration passes, starts a half-second alpha fade that ends by
 * destroying the whole object.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CountryOnEarthTextBubble : MonoBehaviour {
	[System.Serializable]
	public class CountryProfile {
		public GameObject ball;
		public GameObject line;
		public RawImage flag;
		public RawImage uniqueProfile;
	}
	public GameObject leftRoot;
	public GameObject rightRoot;
	public Text leftText;
	public Text rightText;
	public CountryProfile leftProfile;
	public CountryProfile rightProfile;
	public CanvasGroup canvasGroup;
	private float timer;
	public float duration = 2f;

	public void speak(CountryBall ball, string message){
		gameObject.SetActive (true);
		leftRoot.SetActive (true);
		rightRoot.SetActive (false);
		var country = ball.getCountry ();
		// A country with a unique profile texture shows that picture instead of the flag-on-ball
		// portrait.
		if (country.uniqueProfile) {
			leftProfile.uniqueProfile.gameObject.SetActive (true);
			leftProfile.uniqueProfile.texture = country.uniqueProfile;
			leftProfile.ball.SetActive (false);
			leftProfile.line.SetActive (false);
		} else {
			leftProfile.uniqueProfile.gameObject.SetActive (false);
			leftProfile.flag.texture = country.getTexture ();
			leftProfile.ball.SetActive (true);
			leftProfile.line.SetActive (true);
		}
		leftText.text = message;
	}

	public void speak(Texture texture, string message){
		gameObject.SetActive (true);
		leftRoot.SetActive (true);
		rightRoot.SetActive (false);
		leftProfile.uniqueProfile.gameObject.SetActive (true);
		leftProfile.uniqueProfile.texture = texture;
		leftProfile.ball.SetActive (false);
		leftProfile.line.SetActive (false);
		leftText.text = message;
	}

	void Update(){
		timer += Time.deltaTime;
		if(timer > duration){
			// The object is cached so the fade callback can still destroy it after this component
			// is gone.
			var gObj = gameObject;
			DOTween.To(()=>{return canvasGroup.alpha;}, (value)=> { canvasGroup.alpha = value;},
				0f, 0.5f).OnComplete(()=>{
					Destroy(gObj);
				});
			// Removing this component at once stops Update from starting another fade on later
			// frames.
			Destroy(this);
		}
	}
}
