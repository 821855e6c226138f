/*
 * Static event bus mapping string labels to callback lists: Trigger runs a label's callbacks in
 * the order they were added, and duplicates are kept and removed one at a time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MainEventListener {
	
	private static Dictionary<string, List<Action>> list = new Dictionary<string, List<Action>>();
	
	public static void AddEvent(string eventLabel, Action feedback) {
		if(!list.ContainsKey(eventLabel)) {
			list.Add(eventLabel, new List<Action>());
		}
		
		list[eventLabel].Add(feedback);
	}
	
	public static void RemoveEvent(string eventLabel, Action feedback) {
		if(list.ContainsKey(eventLabel)) {
			list[eventLabel].Remove(feedback);
			if(list[eventLabel].Count == 0) {
				list.Remove(eventLabel);
			}
		}
	}
	
	public static void Trigger(string eventLabel) {
		if(list.ContainsKey(eventLabel)) {
			// Iterates a copy, so callbacks can add or remove listeners mid-trigger without
			// breaking the loop.
			foreach(Action f in list[eventLabel].ToArray()) {
				f();
			}
		}
	}
	
	public static void RemoveAllEvents(string eventLabel) {
		list.Remove(eventLabel);
	}
}
