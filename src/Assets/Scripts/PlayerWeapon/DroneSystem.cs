/*
 * Tap weapon that sends a drone at the tapped ground point, then has a cooldown before the next.
 * Each launch may also show a speech line in the upper bubble. Update counts the cooldown down and
 * drives one looping flight sound from the shared list of live drones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DroneSystem : PlayerWeapon
{
    public float coolDownDuration = 1;
    public GameObject tapEffect;
    public Drone droneSource;
    float coolDown;
    public AudioSource droneFlight;
    
    public override void activite() {
        base.activite();
        GameController.instance.upperPanel.leftBall.doIdleAnimation();
        GameController.instance.upperPanel.rightBall.doRemotePickAnimation();
    }

    public override void onEarthTap(BaseEventData baseEvent) {
        var pointer = baseEvent as PointerEventData;
        if (pointer.dragging)
            return;
        // Taps before the cooldown ends only play the fail sound and do nothing else.
        if (getProgress() < 1) {
            MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1);
            return;
        }
        
        if (raycastGround(pointer.pressPosition, out RaycastHit hit))
        {
            TempData.current.droneRecord ++;

            coolDown = coolDownDuration;

            var drone = Instantiate(droneSource);
            drone.init(Camera.main.transform, hit.point);

            var tap = createTapEffect(tapEffect, hit);

            // The drone is already launched here; a busy bubble only skips the speech line.
            if (GameController.instance.commonLibrary.upperTextBubble.isShowingText())
                return;

            // 40% of launches pick from the fixed country key with false as the second argument;
            // the rest pick from the common lines plus the avatar country's lines, with true.
            if (Random.value < 0.4f) {
                var list = TextManager.GetList(data.name, "united_state_america");
                GameController.instance.commonLibrary.upperTextBubble.showText( list[UnityEngine.Random.Range(0, list.Count)], false );
            } else {
                var weaponList = TextManager.GetList(data.name, "common");
                var countryList = TextManager.GetList(data.name, MainData.avatarCountry.name);
                if (countryList != null)
                    weaponList.AddRange(countryList);
                GameController.instance.commonLibrary.upperTextBubble.showText( weaponList[UnityEngine.Random.Range(0, weaponList.Count)], true );
            }
        }
    }

    /// <summary>
    /// With coolDownDuration 1 and 0.25 s left this is 0.75; once coolDown passes below zero the
    /// value can be slightly above 1.
    /// </summary>
    public override float getProgress()
    {
        return 1 - coolDown/coolDownDuration;
    }

    void Update()
    {
        if (coolDown > 0)
            coolDown -= Time.deltaTime;
        // At zero sound volume the flight sound is neither started nor stopped, so its state stays
        // as it was.
        if (MusicSoundController.soundVolume > 0) {
            if (Drone.list.Count > 0) {
                if (!droneFlight.isPlaying) {
                    droneFlight.Play();
                }
                // Volume follows the most recently enabled drone, fading from full at its launch
                // to silence at the end of its flight.
                var droneFlightProgress = 1 - Drone.list[Drone.list.Count-1].getNormalizedTime();
                droneFlight.volume = MusicSoundController.soundVolume * droneFlightProgress;
            } else {
                if (droneFlight.isPlaying) {
                    droneFlight.Stop();
                }
            }
        }
    }
}
