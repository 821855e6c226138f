/*
 * Describes one country as an asset: its flag, title, body mesh, scale flag and equipment, with
 * fallbacks derived from the asset name when fields are left empty.
 */
using UnityEngine;

public class CountryData : ScriptableObject
{
	[System.Serializable]
	public class Equipment
	{
		public ObjectData data;
		[Range(-2, 2)]
		public float chance = 3;
	}

	public string title;
	public Texture2D uniqueProfile;
	public Texture2D texture;
	public bool micronation;
	public Mesh bodyMesh;
	public bool existing;
	public ObjectData mustEquip;
	public Equipment[] equips;

	public Texture2D getTexture()
	{
		return texture ? texture : (Resources.Load<Texture2D>("flag/" + name));
	}

	public string getTitle()
	{
		if (!string.IsNullOrEmpty(title))
			return title;
		// With no title set, an asset named united_states yields "UNITED STATES".
		return name.Replace("_", " ").ToUpperInvariant();
	}

	public bool initialUnlocked { get { return name == MainData.defaultCountry; } }
	public string[] unlockKeys { get { return new[] { name }; } }
}
