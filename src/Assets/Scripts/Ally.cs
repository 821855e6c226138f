using System.Collections.Generic;
using UnityEngine;

public class Ally : MonoBehaviour {

    public static List<Ally> list = new List<Ally>();

    public static List<T> GetSpecific<T>()
    {
        List<T> l = new List<T>();
        foreach (Ally z in list)
        {
            T o = z.GetComponent<T>();
            if (o != null)
            {
                l.Add(o);
            }
        }
        return l;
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
