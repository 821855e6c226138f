/*
 * Shop data of a weapon; zero price means unlocked from start, keyed by asset name.
 */
using UnityEngine;

public class PlayerWeaponData : ScriptableObject {
	public PlayerWeapon entity;
	public Sprite icon;
	public string title;
	[TextArea]
	public string description;
	public int price;
	public bool initialUnlocked { get { return price == 0; } }
	public string initialUnlockKey { get { return name; } }
}
