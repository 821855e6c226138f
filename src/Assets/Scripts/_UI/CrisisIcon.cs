/*
 * Pops the icon in from zero scale with an elastic ease over 0.6 seconds, then pulses it between
 * 0.9 and 1.1 forever.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CrisisIcon : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
		transform.localScale = Vector3.zero;
		yield return null;
		transform.DOScale (Vector3.one, 0.6f).SetEase (Ease.OutElastic);
		yield return new WaitForSeconds (0.6f);
		// Starting at 0.5 makes PingPong begin mid-range, scale 1.0, matching where the pop ended.
		float time = 0.5f;
		while (true) {
			time += Time.deltaTime;
			transform.localScale = Vector3.one * Mathf.Lerp (0.9f, 1.1f, Mathf.PingPong (time, 1f));
			yield return null;
		}
	}
}
