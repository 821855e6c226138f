/*
 * Scrolls the main texture offset of each shared material on the renderer every frame, at
 * uvAnimationRate times the texture scale per second, and wraps the offset within one scale.
 * Because the materials are shared, every renderer using them scrolls too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[AddComponentMenu("Extensions/Generics/ScrollingUVs")]

public class ScrollingUVs : MonoBehaviour {

public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );

	void LateUpdate() {
		Material[] materials=GetComponent<Renderer>().sharedMaterials;
		for( int i =0 ; i < materials.Length; i++ ) {		
			Vector2 	uvOffset = materials[i].mainTextureScale * Time.deltaTime;
			uvOffset.x *= uvAnimationRate.x;
			uvOffset.y *= uvAnimationRate.y;
			uvOffset += materials[i].mainTextureOffset;
			uvOffset.x %= materials[i].mainTextureScale.x;
			uvOffset.y %= materials[i].mainTextureScale.y;

			materials[i].mainTextureOffset = uvOffset;
		}
		GetComponent<Renderer>().sharedMaterials = materials;
	}

}
