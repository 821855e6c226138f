/*
 * Fills one avatar grid button: a country shows its unique profile image if it has one, otherwise
 * its flag on the ball graphic; setTexture always uses the profile image and hides ball and line.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvatarControllerProfile : MonoBehaviour {
	public GameObject lockIcon;
	public GameObject ball;
	public GameObject line;
	public RawImage flag;
	public RawImage uniqueProfile;
	
	public void setCountry(CountryData country) {
		if (country.uniqueProfile) {
			uniqueProfile.gameObject.SetActive(true);
			uniqueProfile.texture = country.uniqueProfile;
			ball.SetActive(false);
			line.SetActive(false);
		} else {
			uniqueProfile.gameObject.SetActive(false);
			flag.texture = country.getTexture();
			ball.SetActive(true);
			line.SetActive(true);
		}
	}

	public void setTexture(Texture2D texture) {
		uniqueProfile.gameObject.SetActive(true);
		uniqueProfile.texture = texture;
		ball.SetActive(false);
		line.SetActive(false);
	}
}
