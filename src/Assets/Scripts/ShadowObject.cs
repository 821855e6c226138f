/*
 * Keeps a static list of enabled instances, added in OnEnable and removed in OnDisable, each with
 * a shadow size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ShadowObject : MonoBehaviour
{
    static public List<ShadowObject> list = new List<ShadowObject>();
    public float size = 1;

    private void OnEnable()
    {
        list.Add(this);
    }
    private void OnDisable()
    {
        list.Remove(this);
    }
}
