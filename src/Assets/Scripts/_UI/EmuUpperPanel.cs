/*
 * Upper panel for the emu mode: shows the score, one health bar per farm area and a cross per
 * innocent killed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmuUpperPanel : UpperPanel {
	[System.Serializable]
	public class WheatBar {
		public RectTransform barFront;
		public Image icon;
	}
	public WheatBar[] wheatBars;
	public Graphic[] crosses;
	public CountryData australia;
	private EmuGameController main;

	protected override void Start () {
		base.Start ();
		main = GameController.instance as EmuGameController;
		leftBall.setCountry (australia);
	}

	void LateUpdate(){
		// Six-digit zero padding, e.g. a score of 42 shows as 000042.
		score.text = main.score.ToString ("000000");
		for(int a = 0; a < wheatBars.Length; a ++){
			var bar = wheatBars [a];
			// Bars beyond the number of farm areas are left untouched.
			if (FarmArea.list.Count <= a)
				continue;
			var health = FarmArea.list [a].hp;
			// hp is used directly as the x scale, so 1 is a full bar.
			bar.barFront.transform.localScale = new Vector3 (health, 1f, 1f);
			if (health <= 0f) {
				bar.icon.color = Color.black;
			}
		}
		for(int a = 0; a < crosses.Length; a ++){
			// The first innocentKill crosses are lit, e.g. 2 kills enable crosses 0 and 1.
			crosses [a].enabled = a < main.innocentKill;
		}
	}
}
