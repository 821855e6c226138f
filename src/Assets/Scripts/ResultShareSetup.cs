/*
 * Renders a score card off screen. It sets the score text and the player's avatar in front of a
 * camera that is normally disabled, and lets that camera run for two frames. It then draws the
 * white texture through alphaErase over the camera's target texture and copies the result into a
 * Texture2D for the caller.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResultShareSetUp : MonoBehaviour {
	public Camera camera;
	public Canvas canvas;
	public CountryBallBase avatar;
	public Text text;
	public Texture2D white;
	public Material alphaErase;

	public LayerMask layer;

	// Use this for initialization
	void Start() {
		camera.gameObject.SetActive(false);

		foreach(Transform t in GetComponentsInChildren<Transform>()) {
			if(t.gameObject!=gameObject) {
				t.gameObject.layer = gameObject.layer;
			}
		}
	}

	public void Render(int score, System.Action<Texture2D> feedback) {
		StartCoroutine(doRender(score, feedback));
	}
	IEnumerator doRender(int score, System.Action<Texture2D> feedback) {
		text.text = "" + score;

		camera.gameObject.SetActive(true);

		avatar.setCountry(MainData.avatarCountry);
		if(MainData.avatarDecoration!=null) {
			avatar.setObject(MainData.avatarDecoration);
		}
		Canvas.ForceUpdateCanvases();
		yield return null;
		yield return null;

		camera.gameObject.SetActive(false);

		RenderTexture rend = camera.targetTexture;
		
		RenderTexture.active = rend;
		GL.PushMatrix();
		GL.LoadOrtho();
		Graphics.DrawTexture(new Rect(0,0,1,1), white, alphaErase);
		GL.PopMatrix();
		Texture2D tex = new Texture2D(rend.width, rend.height);
		tex.ReadPixels(new Rect(0, 0, rend.width, rend.height), 0, 0);
		tex.Apply();
		RenderTexture.active = null;
		
		feedback(tex);
		yield return null;

		// The texture lives for only one frame after the callback, so feedback must use or copy it
		// at once.
		Destroy(tex);
	}
}
