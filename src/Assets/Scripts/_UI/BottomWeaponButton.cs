/*
 * A weapon-slot button that shows its weapon's icon, cooldown and state, and switches weapons on
 * click. Update polls the target weapon every frame: the dark overlay shrinks as progress reaches
 * 1, and the base sprite reflects whether the weapon is passive, active or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomWeaponButton : Button {

	public Sprite spriteOff;
	public Sprite spriteOn;
	public Sprite spritePassive;
	public PlayerWeapon target;
	public Image image1;
	public Image buttonBase;
	public Image buttonDark;
	public AudioClip clickSound;
	private Vector3 imagePos;

	protected override void OnEnable(){
		base.OnEnable();
		// The resting icon position is captured here so Update can offset it without drifting.
		imagePos = image1.transform.localPosition;
		image1.sprite = target.icon;
	}

	// Update is called once per frame
	void Update () {
		var progress = target.getProgress();
		// Example: progress 0.25 leaves 0.75 of the button covered by the dark overlay; at 1 the
		// overlay is hidden.
		if(progress >= 1f){
			buttonDark.enabled = false;
		} else {
			buttonDark.enabled = true;
			buttonDark.fillAmount = 1f - progress;
		}
		// The active weapon's icon is pushed down 5 units to look pressed.
		image1.transform.localPosition = imagePos + new Vector3(0, (target.isActiviated()) ? -5 : 0, 0);

		if(target.isPassive()){
			buttonBase.sprite = buttonDark.sprite = spritePassive;
		} else {
			buttonBase.sprite = buttonDark.sprite = (target.isActiviated())
				? spriteOn : spriteOff;
		}
	}

	/// <summary>
	/// Base is not called, so onClick listeners are not fired by clicks on this button; clicks are
	/// handled only here.
	/// </summary>
	public override void OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData)
	{
		if(!IsInteractable ())
			return;
		MusicSoundController.playSound (clickSound, 1f);
		// Passive weapons still play the sound but cannot be switched to.
		if(!target.isPassive()){
			GameController.instance.switchWeapon(target);
		}
	}
}
