/*
 * Shuffles lists in place with UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomMisc {
	// Shuffles the list in place.
	public static void RandomSort<T>(List<T> list){
		for (int i = list.Count - 1; i > 0; i--) {
			// j spans 0..i inclusive; the int Range excludes its maximum.
			int j = Random.Range(0, i + 1);
			var temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
}
