/*
 * Nuclear strike weapon: a ground tap, once the cooldown has run out, shows a speech line,
 * launches a NuclearMissile at the hit point and restarts the cooldown. Update counts the cooldown
 * down and getProgress turns it into a readiness value that gates the next launch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class NuclearSystem : PlayerWeapon {
	public GameObject tapEffect;
	public NuclearMissile missileSource;

	public AudioClip nukeSiren;

	public float coolDownDuration = 1f;
	private float coolDown = 0;
	
	public override void activite () {
		base.activite();
		GameController.instance.upperPanel.leftBall.doKeyUpAnimation();
		GameController.instance.upperPanel.rightBall.doKeyUpAnimation();
	}

	public override void onEarthTap (BaseEventData baseEvent) {
		var eventData = baseEvent as PointerEventData;

		// Drags are not treated as taps.
		if(eventData.dragging) return;

		if(getProgress() < 1.0f){
			MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap);
			return;
		}

		RaycastHit hit;
		if(raycastGround(eventData.pressPosition, out hit)){

			// An empty branch leaves text that is already showing alone.
			if(GameController.instance.commonLibrary.upperTextBubble.isShowingText()){
				
			}else{
				// 60% of the time a line comes from the fixed list; otherwise from the common list
				// plus the avatar country's list when one exists.
				if(Random.value < 0.6f){
					var list = TextManager.GetList(data.name, "united_state_america");
					GameController.instance.commonLibrary.upperTextBubble.showText(list[Random.Range(0, list.Count)], false);
				}else{
					var list = TextManager.GetList(data.name, "common");
					var countryList = TextManager.GetList(data.name, MainData.avatarCountry.name);
					if(countryList != null) list.AddRange(countryList);
					GameController.instance.commonLibrary.upperTextBubble.showText(list[Random.Range(0, list.Count)], true);
				}
			}

			TempData.current.nukeRecord++;

			coolDown = coolDownDuration;

			var missile = Instantiate(missileSource);
			missile.init(Camera.main.transform, hit.point);
			MusicSoundController.playSound(nukeSiren);

			GameController.instance.upperPanel.leftBall.doKeyDownAnimation();
			GameController.instance.upperPanel.rightBall.doKeyDownAnimation();
			
			var effect = createTapEffect(tapEffect, hit);
		}
	}

	public override float getProgress () {
		// E.g. coolDownDuration 1 and coolDown 0.25 give 0.75; coolDown can go slightly below
		// zero, giving a value just above 1, which still passes the ready check.
		return 1 - coolDown / coolDownDuration;
	}

	private void Update() {
		if(coolDown > 0){
			coolDown -= Time.deltaTime;
		}
	}
}
