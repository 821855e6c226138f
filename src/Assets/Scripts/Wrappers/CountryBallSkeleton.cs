using UnityEngine;

// The model a country ball shows, with its renderer.
[System.Serializable]
public class CountryBallSkeleton {
	/// <summary>
	/// Serialized with the skeleton; nothing in this class assigns it.
	/// </summary>
	public Renderer renderer;
}
