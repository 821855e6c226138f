using UnityEngine;
using UnityEngine.UI;

// The wall's health bar, drawn like HappinessBar.
public class WallBar : MonoBehaviour {

	public RectTransform barFront;
	public RawImage reducingEffect;
	public bool reducing;
	[Range(0f, 1f)]
	public float value;

	void Update () {
		var normVal = Mathf.Clamp01 (value);
		barFront.transform.localScale = new Vector3(normVal, 1f, 1f);

		var color = reducingEffect.color;
		color.a = Mathf.MoveTowards (color.a, (reducing)? 0.5f : 0, Time.deltaTime);
		reducingEffect.color = color;
		var rect = reducingEffect.uvRect;
		rect.x += Time.deltaTime;
		rect.width = normVal * 20;
		reducingEffect.uvRect = rect;
	}
}
