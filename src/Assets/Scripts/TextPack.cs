using System.Collections.Generic;
using System.IO;
using UnityEngine;

// A text file of lists: a line "#key" starts the list of that key, each following non-empty line is one entry.
public class TextPack {
	Dictionary<string, List<string>> lists = new Dictionary<string, List<string>>();

	public static TextPack LoadFromStreamingFolder(string relativePath) {
		TextPack pack = new TextPack();
		List<string> current = null;
		foreach (string line in File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, relativePath))) {
			string text = line.Trim();
			if (text.StartsWith("#")) {
				current = new List<string>();
				pack.lists[text.Substring(1).Trim()] = current;
			} else if (text.Length > 0 && current != null) {
				current.Add(text);
			}
		}
		return pack;
	}

	// A copy, as callers add other lists to what they get.
	public List<string> GetList(string key) {
		return lists.ContainsKey(key) ? new List<string>(lists[key]) : null;
	}

	public string GetOne(string key) {
		List<string> list = lists[key];
		return list[Random.Range(0, list.Count)];
	}

	public bool HasList(string key) {
		return lists.ContainsKey(key);
	}
}
