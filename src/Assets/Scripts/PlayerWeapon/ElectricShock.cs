/*
 * Tap weapon that shocks everything hittable within radius of the tapped point, then waits out a
 * cooldown. A ready tap first plays its sound, starts the cooldown and shows a speech line, and
 * only then raycasts; so a tap that hits nothing still uses up the charge. Damage for each target
 * goes through a copy of the configured DamageData and the global damage-modify step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ElectricShock : PlayerWeapon
{
    public float coolDownDuration = 1;
    public float radius = 10;
    public GameObject tapEffect;
    public AudioClip tapSound;
    float coolDown;
    public float depress;
    public DamageData damage;

    public override void onEarthTap(BaseEventData baseEvent) {
        var pointer = baseEvent as PointerEventData;
        if (pointer.dragging)
            return;
        // Early taps play the fail sound and leave the cooldown untouched.
        if (getProgress() < 1) {
            MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1);
            return;
        }

        MusicSoundController.playSound(tapSound, 1);

        coolDown = coolDownDuration;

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
        
        int count = 0;

        if (raycast(pointer.pressPosition, out RaycastHit hit))
        {
            var tap = createTapEffect(tapEffect, hit);
            // Several colliders can belong to one hittable object; the set makes sure each object
            // is shocked and counted only once per tap.
            var shocked = new HashSet<IHittable>();
            foreach (var col in Physics.OverlapSphere(hit.point, radius)) {
                var obj = (IHittable)col.GetComponentInParent(typeof(IHittable));
                if (obj != null && shocked.Add(obj))
                {
                    TempData.current.taserRecord ++;
                    var damageData = damage.clone();
                    GameController.DoDamageModify(this, damageData);
                    obj.damage(damageData);
                }
            }
        }
    }

    /// <summary>
    /// Goes from 0 right after a shock to 1 when ready; with coolDownDuration 1 and 0.3 s left it
    /// is 0.7.
    /// </summary>
    public override float getProgress()
    {
        return 1 - coolDown/coolDownDuration;
    }

    void Update()
    {
        if (coolDown > 0)
            coolDown -= Time.deltaTime;
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            if (tapEffect.activeSelf)
                Gizmos.DrawWireSphere(tapEffect.transform.position, radius);
    }
}
