/*
 * Describes one hit: damage as a fraction of full country hp, a depress value in -1 to 1 of full
 * happiness, and a type. Sender, direction and used are runtime-only fields that Unity does not
 * serialize.
 */
using System;
using UnityEngine;

[Serializable]
public class DamageData
{
    public enum DamageType
    {
        Normal = 0,
        Electric = 1,
        Bounce = 2,
        Burn = 3
    }

    [NonSerialized]
    public UnityEngine.Object sender;

    [Tooltip("1 = country full hp")]
    public float damage;

    public float sin;

    [Range(-1f, 1f)]
    [Tooltip("1 = full happiness")]
    public float depress;

    public DamageType type;

    [NonSerialized]
    public Vector3 direction;

    [NonSerialized]
    public bool used;

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the same sender reference.
    /// </summary>
    public DamageData clone()
    {
        return MemberwiseClone() as DamageData;
    }
}
