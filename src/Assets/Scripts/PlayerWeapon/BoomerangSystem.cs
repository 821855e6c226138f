/*
 * Holding-style weapon: while at least one pointer is held on the earth, a boomerang flies out and
 * circles a spot on the planet offset from the camera's view, hurting anything hittable it
 * collides with. When every pointer lifts, it drifts back to a point just below the camera. The
 * pointer handlers maintain the list of held pointers, Update turns whether that list is empty
 * into a 0–1 progress that drives the flight, and OnCollisionEnter applies damage through the
 * shared damage-modify step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BoomerangSystem : PlayerWeapon
{
    public ParticleSystem particleVFX;
    public AudioClip swoshSound, hitSound;
    public Transform boomerang;
    public float spinTime = 360;
    public float rotateSpeed = 360;
    public float throwTime = 1;
    public float targetAngle = 45;
    public float radiusMin = 35, radiusMax = 45;
    float period;
    float progress;
    Vector3 velocity = Vector3.zero;
    /// <summary>
    /// Pointers currently pressed on the earth; only whether it is empty matters, and deactivation
    /// clears it so a pointer still held at switch time cannot keep the boomerang out.
    /// </summary>
    List<PointerEventData> touchList = new List<PointerEventData>();

    public DamageData damage;

    public override void activite()
    {
        base.activite();
    }

    public override void deactivite()
    {
        base.deactivite();
        
        touchList.Clear();
    }


    public override void onEarthPointerStart(BaseEventData baseEvent)
    {
        base.onEarthPointerStart(baseEvent);
        var pointer = baseEvent as PointerEventData;
        touchList.Add(pointer);
    }

    public override void onEarthPointerEnd(BaseEventData baseEvent)
    {
        base.onEarthPointerEnd(baseEvent);
        var pointer = baseEvent as PointerEventData;
        touchList.Remove(pointer);
    }

    float lastSound;

    void Update()
    {
        // Rotation taking world up to the orbit's centre direction: the camera's backward vector
        // tilted by targetAngle degrees around the camera's right axis.
        var offset = Quaternion.FromToRotation(
            Vector3.up,
            Quaternion.AngleAxis(targetAngle, Camera.main.transform.right) * -Camera.main.transform.forward
        );
        // With throwTime 1, progress takes one second to go from 0 (at the camera) to 1 (full
        // orbit) and the same to return.
        if (touchList.Count == 0)
            progress = Mathf.MoveTowards(progress, 0, Time.deltaTime/throwTime);
        else {
            // The swoosh repeats at most every 0.25 s while held, with a random pitch between 0.9
            // and 1.1.
            if (Time.time - lastSound > 0.25f) {
                MusicSoundController.playSound(swoshSound)?.pitch = Random.Range(0.9f, 1.1f);
                lastSound = Time.time;
            }
            progress = Mathf.MoveTowards(progress, 1, Time.deltaTime/throwTime);
        }
        float radius = GameController.instance.planet.radius;
        // Converts a distance along the planet surface into degrees of arc; for a radius of 50 the
        // circumference is about 314.2, giving about 1.15 degrees per unit, scaled by progress so
        // the orbit shrinks to the centre point as the boomerang returns.
        float degreesPerUnit = 1f/(radius*2*Mathf.PI)*360 * progress;
        // Orbit distance swings between radiusMin and radiusMax with a 2-second period, since
        // sin(πt) repeats every 2 s.
        float orbitRadius = Mathf.Lerp(radiusMin, radiusMax, Mathf.Sin(Time.time * Mathf.PI * 1) * 0.5f + 0.5f);
        // Tilt away from the centre by orbitRadius arc, spin around it by the current period, then
        // orient onto the chosen centre; the result sits 5 units above the surface.
        var pos = offset * Quaternion.Euler(0, period*360, 0) * Quaternion.Euler(orbitRadius*degreesPerUnit, 0, 0) * Vector3.up * (radius + 5);
        pos = Vector3.Lerp(Camera.main.transform.TransformPoint(new Vector3(0, -3, -3)), pos, progress);
        boomerang.position = pos;
        // One full lap around the centre takes spinTime seconds, 360 s with the default.
        period += Time.deltaTime / spinTime;

        boomerang.rotation = offset * Quaternion.Euler(0, -Time.time*rotateSpeed, 0) * Quaternion.Euler(0, 0, 90);
    }

    void OnDrawGizmos()
    {
        float radius = GameController.instance.planet.radius;
        var to = Quaternion.AngleAxis(targetAngle, Camera.main.transform.right) * -Camera.main.transform.forward * (radius + 5);

        Gizmos.DrawLine(Vector3.zero, to);

        float degreesPerUnit = 1f/(radius*2*Mathf.PI)*360;
        var offset = Quaternion.FromToRotation(
            Vector3.up,
            Quaternion.AngleAxis(targetAngle, Camera.main.transform.right) * -Camera.main.transform.forward
        );
        // Editor view of the inner and outer orbit rings, each drawn as 18 straight segments at
        // surface height.
        for (int i = 0; i < 18; i ++)
        {
            var pos1 = offset * Quaternion.Euler(0, (i+0)/18f*360, 0) * Quaternion.Euler(radiusMin*degreesPerUnit, 0, 0) * Vector3.up * radius;
            var pos2 = offset * Quaternion.Euler(0, (i+1)/18f*360, 0) * Quaternion.Euler(radiusMin*degreesPerUnit, 0, 0) * Vector3.up * radius;
            Gizmos.DrawLine(pos1, pos2);

            pos1 = offset * Quaternion.Euler(0, (i+0)/18f*360, 0) * Quaternion.Euler(radiusMax*degreesPerUnit, 0, 0) * Vector3.up * radius;
            pos2 = offset * Quaternion.Euler(0, (i+1)/18f*360, 0) * Quaternion.Euler(radiusMax*degreesPerUnit, 0, 0) * Vector3.up * radius;
            Gizmos.DrawLine(pos1, pos2);
        }
    }

    /// <summary>
    /// Each collision with something under an IHittable parent counts a hit, emits one particle at
    /// the first contact point and deals a copy of the damage after the global modifiers.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        var hit = collision.gameObject.GetComponentInParent<IHittable>();
        if (hit != null)
        {
            TempData.current.boomerangRecord ++;

            ParticleSystem.EmitParams param = new ParticleSystem.EmitParams();
            param.position = collision.contacts[0].point;
            particleVFX.Emit(param, 1);

            MusicSoundController.playSound(hitSound)?.pitch = Random.Range(0.9f, 1.1f);
        
            var damageData = damage.clone();
            GameController.DoDamageModify(this, damageData);
            hit.damage(damageData);
        }
    }
}
