/*
 * Default tap weapon: an active tap raycasts BG and Objects; an Objects hit damages any IHittable
 * and plays the country sound, a coin plays the coin sound instead, and anything else spawns a
 * ground effect where a BG ray lands.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TapSystem : PlayerWeapon {
	public GameObject tapEffect;
	public AudioClip tapCountry;
	public AudioClip tapGround;
	public DamageData hitDamage;

	public override void onEarthTap (BaseEventData baseEvent) {
		var eventData = baseEvent as PointerEventData;

		if(eventData.dragging) return;

		if(_isActiviated){
			RaycastHit hit;
			// 0 means no object hit, 1 an object hit, -1 a coin whose sound already played.
			var playSoundCode = 0;
			if(raycast(eventData.pressPosition, out hit)){
				if(hit.collider.gameObject.layer == LayerMask.NameToLayer("Objects")){
					playSoundCode = 1;

					var hittable = hit.collider.GetComponentInParent(typeof(IHittable)) as IHittable;
					if(hittable != null){
						var finalDamage = hitDamage.clone();
						GameController.DoDamageModify(this, finalDamage);
						hittable.damage(finalDamage);
					}

					if(hit.collider.GetComponentInParent<Coin>()){
						MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.coins);
						playSoundCode = -1;
					}
				}
			}
			if(playSoundCode == -1){
				
			}else{
				if(playSoundCode == 1){
					MusicSoundController.playSound(tapCountry);
					TempData.current.tapRecord++;
				}else{
					// A separate BG-only ray places the effect on the ground.
					if(raycastGround(eventData.pressPosition, out hit)){
						var effect = createTapEffect(tapEffect, hit);
						MusicSoundController.playSound(tapGround);
					}
				}
			}
		}
	}
}
