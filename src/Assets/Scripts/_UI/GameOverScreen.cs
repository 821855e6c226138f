/*
 * Holds the text element of the game-over screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour {

	public Text message;
}
