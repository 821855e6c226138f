using UnityEngine;
using UnityEngine.UI;

// The game's input catcher: HITBOX is its graphic that takes the player's touches; switched off, it takes none.
public class InputHandler : MonoBehaviour
{
    public static Graphic HITBOX;

    void Awake()
    {
        // The last Awake to run wins; HITBOX is null until one has run.
        HITBOX = GetComponent<Graphic>();
    }
}
