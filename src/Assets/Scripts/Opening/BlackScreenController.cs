/*
 * Builds a full-screen black image on its own canvas, fades its alpha to zero, then destroys it
 * and calls onDone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

// A black screen over everything that fades away (blackIn), then calls back.
public static class BlackScreenController {
	public static void blackIn(float duration, System.Action onDone) {
		GameObject root = new GameObject("[black screen]", typeof(RectTransform));
		// Sorting order 1000 draws it above canvases with lower order.
		root.AddComponent<Canvas>().sortingOrder = 1000;
		Image black = new GameObject("black", typeof(RectTransform)).AddComponent<Image>();
		black.transform.SetParent(root.transform, false);
		black.color = Color.black;
		black.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		DOTween.To(() => black.color.a, a => black.color = new Color(0, 0, 0, a), 0, duration).OnComplete(() => {
			Object.Destroy(root);
			if (onDone != null) onDone();
		});
	}
}
