/*
 * Static store of text packs loaded from the streaming folder: the general and endings packs plus
 * one pack per weapon and per crisis asset, looked up by name. Loading needs MainData.weaponList
 * to be filled first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TextManager
{
    static Dictionary<string, TextPack> dict = new Dictionary<string, TextPack>();
    public static TextPack general;
    public static TextPack endings;

    public static void init()
    {
        // Drains the enumerator at once, doing every load in a single call instead of across
        // frames.
        IEnumerator ie = initProcess();
        while (ie.MoveNext()) {}
    }

    public static IEnumerator initProcess()
    {
        general = TextPack.LoadFromStreamingFolder("general.txt");
        yield return null;
        endings = TextPack.LoadFromStreamingFolder("endings.txt");
        yield return null;

        // Packs are keyed by asset name, so a crisis sharing a weapon's name replaces that
        // weapon's pack.
        foreach (var weapon in MainData.weaponList)
        {
            dict[weapon.name] = TextPack.LoadFromStreamingFolder($"weapon/{weapon.name}.txt");
        }
        foreach (var crisis in Resources.LoadAll<CrisisData>("crisis"))
        {
            dict[crisis.name] = TextPack.LoadFromStreamingFolder($"crisis/{crisis.name}.txt");
        }
        Debug.Log("init done");
    }
    /// <summary>
    /// Never returns null: a missing pack or key yields a new empty list.
    /// </summary>
    public static List<string> GetList(string packName, string key)
    {
        if (dict.ContainsKey(packName))
        {
            var subPack = dict[packName].GetList(key);
            if (subPack != null)
                return subPack;
        }
        return new List<string>();
    }
    /// <summary>
    /// Keys are joined without a separator, so "a" and "b" look up "ab".
    /// </summary>
    public static List<string> GetList(string packName, string key, string key2)
    {
        return GetList(packName, key + key2);
    }
    public static bool CheckListExist(string packName)
    {
        return dict.ContainsKey(packName);
    }
}
