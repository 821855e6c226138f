/*
 * Plays a loading transition that lasts across a scene load. LoadSceneWithTransition starts an
 * async load with activation held back and spawns the transition prefab, which survives the load.
 * loadProcess spawns colored rings for one ringLifespan, activates the new scene and unloads the
 * old one, shrinks the bomb, and destroys itself once every ring has expired. Update draws the
 * living rings each frame into a RenderTexture shown by a RawImage, using unscaled time
 * throughout.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class SceneTransition : MonoBehaviour {
	public RenderTexture colorTexture;
	public RawImage colorBackground;
	public Material colorMaterial;
	public Texture2D white;
	public Transform bomb;

	public GameObject text;

	public float ringLifespan = 1.0f;
	public int ringNumber = 4;
	
	private class Pass {
		public float life;
		public Color color;
	}
	
	private List<Pass> passList;
	private float timer;
	private float loadingTime;

	public Color[] colorList;
	int colorIndex = 0;
	AsyncOperation loading;
	bool ringSpawning = false;
	bool loadDone = false;
	
	void OnEnable() {
		//Create the render textures
		colorTexture = new RenderTexture(512, 32, 0);

		//Clear initial values
		RenderTexture.active = colorTexture;
		GL.Clear(true, true, Color.clear);
		RenderTexture.active = null;
		
		//Create materials
		colorMaterial = new Material(colorMaterial);
		
		//Assign textures to RawImages
		colorBackground.texture = colorTexture;
		
		passList = new List<Pass>();

		DontDestroyOnLoad(gameObject);

		bomb.transform.localScale = Vector3.zero;
		bomb.transform.DOScale(1, 1).SetUpdate(true);
	}

	static public void LoadSceneWithTransition(string scene) {
		AsyncOperation async = SceneManager.LoadSceneAsync(scene);
		async.allowSceneActivation = false;

		SceneTransition transition = Instantiate<SceneTransition>(Resources.Load<SceneTransition>("Prefabs/Transition"));
		transition.SetLoading(async);
	}
	IEnumerator loadProcess() {
		var originScene = SceneManager.GetActiveScene();
		ringSpawning = true;
		float waitTime = ringLifespan;

		while(waitTime>0) {
			yield return null;
			waitTime -= Time.unscaledDeltaTime;
		}

		loading.allowSceneActivation = true;
		SceneManager.UnloadSceneAsync(originScene);

		while(!loading.isDone) {
			yield return null;
		}
		yield return null;
		Resources.UnloadUnusedAssets();

		ringSpawning = false;
		text.SetActive(false);
		bomb.transform.DOScale(0, 1).SetUpdate(true);

		while(passList.Count > 0) {
			yield return null;
		}
		Destroy(gameObject);
	}

	public void SetLoading(AsyncOperation loading)
	{
		this.loading = loading;
		StartCoroutine("loadProcess");
	}
	
	void Update  () {
		float dt = Time.unscaledDeltaTime;
		// With the defaults (a lifespan of 1 and 4 rings), a ring spawns every 0.2 s. Each ring's
		// life starts at the leftover timer fraction, which keeps spacing even at low frame rates.
		float interval = ringLifespan / (ringNumber+1);

		colorIndex = (colorIndex + 1) % colorList.Length;
		
		if(ringSpawning) {
			timer += dt;
			
			while(timer > interval) {
				timer -= interval;
				passList.Add(new Pass(){
					color = colorList[colorIndex],
					life = timer / ringLifespan
				});
				colorIndex = (colorIndex + 1) % colorList.Length;
			}
		}
		
		RenderTexture.active = colorTexture;
		GL.Clear(true, true, Color.clear);
		GL.PushMatrix();
		GL.LoadPixelMatrix(0, 512, 0, 32);

		float size = 512*ringLifespan / ringNumber;
		for(int i = 0; i < passList.Count; i++) {
			Pass p = passList[i];
			p.life += 1 / ringLifespan * dt;

			if(p.life > 1) {
				passList.RemoveAt(i);
				i--;
			}
			else {
				colorMaterial.color = p.color;
				// size is 512 * lifespan / ringNumber, which is 128 px by default. x runs from
				// -size at life 0 to 512 at life 1, so each band slides fully across.
				Graphics.DrawTexture(new Rect(p.life*(512+size)-size, 0, size, 32), white, colorMaterial);
			}
		}
		
		GL.PopMatrix();
		RenderTexture.active = null;
	}
	
	void OnDisable() {
		colorTexture.Release();
		Destroy(colorTexture);
	}
}
