/*
 * Builds one BottomWeaponButton per weapon by cloning a template button into the template's
 * parent, and keeps the clones so they can be enabled or disabled together.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomWeaponPanel : MonoBehaviour {

	public BottomWeaponButton sourceButton;
	private List<BottomWeaponButton> buttons = new List<BottomWeaponButton> ();

	public void setWeapons (PlayerWeapon[] weapons) {
		for(int a = 0; a < weapons.Length; a ++){
			var newButton = Instantiate(sourceButton);
			// The target is set before SetActive(true) because the button's OnEnable reads
			// target.icon when the clone is activated.
			newButton.target = weapons[a];
			newButton.transform.SetParent(sourceButton.transform.parent);
			// SetParent keeps world position by default, which can alter scale, so scale is reset.
			newButton.transform.localScale = Vector3.one;
			newButton.gameObject.SetActive(true);
			buttons.Add(newButton);
		}
	}

	public void setEnable(bool value){
		foreach(var b in buttons){
			b.interactable = value;
		}
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<BottomWeaponButton> getButtonList(){
		return buttons;
	}
}
