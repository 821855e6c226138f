/*
 * Lets the Android back key (Escape) or Menu key press this object's Button by invoking its
 * onClick listeners, each flag enabling its own key.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class AndroidButton : MonoBehaviour {

	public bool backButton;
	public bool menuButton;

	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape) && backButton){
			GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
		if(Input.GetKeyDown(KeyCode.Menu) && menuButton){
			GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		}
	}
}
