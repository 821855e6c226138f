/*
 * Describes an equippable item: its titles, icon, slot type, the models attached to ball joints,
 * and an optional extra body texture. Each Addition can carry per-country placement overrides,
 * which the ball's display code looks up by exact country before falling back to the addition's
 * own position and rotation.
 */
using UnityEngine;

public class ObjectData : ScriptableObject
{
	public enum ObjectType
	{
		None,
		Decoration,
		Tool,
		Full,
	}

	public enum Status
	{
		Disable,
		Enable,
		EnableInDefault,
	}

	[System.Serializable]
	public class CountryAdjust
	{
		public CountryData country;
		public Vector3 position;
		public Vector3 rotation;
		public Vector3 scale = Vector3.one;
	}

	[System.Serializable]
	public class Addition
	{
		public GameObject model;
		public CountryBallBase.Joint joint;
		public bool hidden;
		public Vector3 position;
		public Vector3 rotation;
		public CountryAdjust[] adjusts;
	}

	public string formalTitle;
	public string funnyTitle;
	public Texture2D icon;
	public ObjectType objectType;
	public Addition[] additions;
	public Texture2D additionalTexture;

	public Addition GetAddition(CountryBallBase.Joint joint)
	{
		// Returns the first addition on that joint, or null when there is none.
		return System.Array.Find(additions, a => a.joint == joint);
	}

	public string getTitle()
	{
		return !string.IsNullOrEmpty(funnyTitle) ? funnyTitle : formalTitle;
	}
}
