using UnityEngine;
using UnityEngine.UI;

// The in-game top panel: the player's avatar and the USA at their desks, the score and the happiness bar.
public class UpperPanel : MonoBehaviour {
	public UpperPanelCountryBall leftBall;
	public UpperPanelCountryBall rightBall;
	public Text score;
	public HappinessBar happinessBar;

	protected virtual void Start () {
		leftBall.setCountry (MainData.avatarCountry);
		leftBall.setObject (MainData.avatarDecoration);
	}
}
