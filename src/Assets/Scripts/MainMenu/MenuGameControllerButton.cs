/*
 * References a cloned weapon button exposes to MenuGameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuGameControllerButton : MonoBehaviour {


	public Button mainButton;
	public Button infoButton;
	public Image icon;
	public GameObject locked;
}
