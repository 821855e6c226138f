/*
 * Draws a happiness bar from value: fill width, an icon chosen by level that rides the bar's end
 * and pulses, and a scrolling overlay that fades in while reducing is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HappinessBar : MonoBehaviour {
	
	public Sprite[] icons;
	public RectTransform barFront;
	public RectTransform barBack;
	public Image icon;
	public RawImage reducingEffect;
	public bool reducing;
	[Range(0f, 1f)]
	public float value;
	// Update is called once per frame
	void Update () {
		var normVal = Mathf.Clamp01 (value);
		barFront.transform.localScale = new Vector3(normVal, 1f, 1f);
		icon.transform.position = barFront.TransformPoint(new Vector3(barBack.rect.width, 0f, 0f));
		// Example with 4 icons: value 0.6 picks icon 2; value 1 would give 4, clamped to 3.
		int q = Mathf.FloorToInt (normVal * icons.Length);
		if (q < 0)
			q = 0;
		if (q >= icons.Length)
			q = icons.Length - 1;
		icon.sprite = icons [q];
		icon.transform.localScale = Vector3.one * Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (Time.time, 1f));

		var color = reducingEffect.color;
		// Alpha moves toward 0.5 while reducing, otherwise toward 0, at one unit per second.
		color.a = Mathf.MoveTowards (color.a, (reducing)? 0.5f : 0, Time.deltaTime);
		reducingEffect.color = color;
		var rect = reducingEffect.uvRect;
		rect.x += Time.deltaTime;
		// Texture tiling grows with the fill so the pattern keeps its size on the bar, while x
		// scrolls it.
		rect.width = normVal * 20;
		reducingEffect.uvRect = rect;
	}
}
