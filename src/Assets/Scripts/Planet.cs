/*
 * Holds a radius value, set in the inspector, for a planet object.
 */
using UnityEngine;

public class Planet : MonoBehaviour {
    public float radius;
}
