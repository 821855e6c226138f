/*
 * Tap weapon that launches a firework above the tapped ground point, damages every hittable object
 * within radius, and adds joy to the global happiness, then waits out a cooldown. Early taps only
 * play the fail sound.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class FireworkSystem : PlayerWeapon
{

    public float coolDownDuration = 1;
    public ParticleSystem fireworkSource;
    float coolDown;
    public DamageData damage;
    public AudioClip sound;
    public float height = 10;
    public float joy = 0.1f;
    public float radius = 20;

    public override void activite()
    {
        base.activite();
    }

    public override void onEarthTap(BaseEventData baseEvent) {
        var pointer = baseEvent as PointerEventData;
        if (pointer.dragging)
            return;
        if (getProgress() < 1) {
            MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1);
            return;
        }
        
        if (raycastGround(pointer.pressPosition, out RaycastHit hit))
        {
            TempData.current.fireworkRecord ++;
            coolDown = coolDownDuration;

            var firework = Instantiate(fireworkSource);
            // Spawned height units out along the surface normal, so it sits above the ground on
            // any side of the planet.
            firework.transform.position = hit.point + hit.normal * height;
        
            if (MusicSoundController.soundVolume > 0)
                MusicSoundController.playSound(sound);

            // Each hittable object is damaged once, however many of its colliders overlap the
            // sphere.
            var cols = Physics.OverlapSphere(hit.point, radius);
            var hits = new HashSet<IHittable>();
            foreach (var col in cols) {
                var obj = (IHittable)col.GetComponentInParent(typeof(IHittable));
                if (obj != null && hits.Add(obj)) {
                    var damageData = damage.clone();
                    // Direction points from the blast centre to the hit collider.
                    damageData.direction = col.transform.position - hit.point;
                    GameController.DoDamageModify(this, damageData);
                    obj.damage(damageData);
                }
            }

            // Happiness rises on every successful launch, even if nothing was in range.
            GameController.instance.changeHappiness(joy);
        }
    }

    public override float getProgress()
    {
        return 1 - coolDown/coolDownDuration;
    }

    void Update()
    {
        if (coolDown > 0)
            coolDown -= Time.deltaTime;
    }
}
