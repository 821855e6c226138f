/*
 * Passes an AudioClip to MusicSoundController.playSound with the value 1f.
 */
using UnityEngine;

public class AnimationAudio : MonoBehaviour
{
    public void playAudio(AudioClip clip)
    {
        MusicSoundController.playSound(clip, 1f);
    }
}
