/*
 * Holds the tunable settings for one crisis as a ScriptableObject asset: its type, icon, health,
 * per-second reduction, happiness gain, score values, source object, instruction data and
 * spawning, boss and censor flags.
 */
using UnityEngine;

public class CrisisData : ScriptableObject
{
    public enum CrisisType
    {
        CountryAction = 0,
        Character = 1,
        Event = 2,
        Other = 3
    }

    [Range(0f, 1f)]
    public float reducePerSecond = 0.01f;

    public Sprite icon;

    public CrisisType crisisType;

    public float hp = 1f;

    [Range(0f, 1f)]
    public float happinessEarn = 0.01f;

    public int score = 10;

    public float level = 1f;

    public Object source;

    public float scoreMatch;

    public InfoComicPanel.Data instructionData;

    public bool bigBoss;

    public bool preventSpawning;

    public bool iosCensor;
}
