using UnityEngine;
using UnityEngine.EventSystems;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class Button3D : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
	
	public int outlineMaterialIndex;
	public Color outlineColor1;
	public Color outlineColor2;
	public float pressScale = 0.9f;
	private float originalScale = -1f;

	void OnEnable(){
		if(originalScale == -1f){
			originalScale = transform.localScale.x;
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnPointerClick (PointerEventData eventData)
	{
	}

	public void OnPointerDown (PointerEventData eventData)
	{
	}

	public void OnPointerUp (PointerEventData eventData)
	{
	}
}
