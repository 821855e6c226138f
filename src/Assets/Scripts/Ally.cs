/*
 * Keeps a static list of every enabled Ally; GetSpecific walks it and returns each ally's
 * component of type T, skipping allies that lack one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ally : MonoBehaviour {

    public static List<Ally> list = new List<Ally>();

    public static List<T> GetSpecific<T>()
    {
        List<T> result = new List<T>();
        foreach (Ally ally in list)
        {
            T component = ally.GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result;
    }

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }
}
