/*
 * Holds the parts of one extras-list button; button looks up the Button component on each access.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuComicControllerButton : MonoBehaviour {
    public Button button {
        get {
            return GetComponent<Button>();
        }
    }
    public Image icon;
    public Text text;
    public GameObject lockIcon;
}
