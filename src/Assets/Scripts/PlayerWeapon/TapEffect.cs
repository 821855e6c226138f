/*
 * Short-lived tap visual: over lifespan seconds it scrolls its texture vertically along curve and
 * grows from 0.5x toward 1.5x its scale, then destroys itself and its own material instance.
 */
using UnityEngine;

public class TapEffect : MonoBehaviour {
	public float lifespan = 1;
	public AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
	private float timer = 0;
	private Material material;
	private Vector3 oriScale;

	private void Start() {
		material = GetComponent<Renderer>().material;
		oriScale = transform.localScale;
	}

	private void Update() {
		timer += Time.deltaTime;
		
		// With the default curve the vertical offset runs from -0.5 to 0.5.
		material.SetTextureOffset("_MainTex", new Vector2(1f, curve.Evaluate(timer / lifespan) - 0.5f));

		transform.localScale = oriScale *( 0.5f + timer/lifespan ) ;

		if(timer > lifespan){
			Destroy(gameObject);
		}
	}

	private void OnDestroy() {
		// Renderer.material made a per-object copy in Start, which has to be destroyed here.
		Destroy(material);
	}
}
