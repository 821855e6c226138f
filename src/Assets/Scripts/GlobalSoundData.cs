/*
 * Asset holding shared game audio: normal and urgent music plus effect clips.
 */
using UnityEngine;

public class GlobalSoundData : ScriptableObject
{
    [Header("game")]
    public AudioClip musicNormal;

    public AudioClip musicUrgent;

    public AudioClip switchAttack;

    public AudioClip coins;

    public AudioClip failTap;
}
