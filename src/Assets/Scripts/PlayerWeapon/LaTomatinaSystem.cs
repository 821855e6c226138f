/*
 * Throws a tomato for each tap accepted after the cooldown. A spawned copy of tomatoSource spins
 * along a quadratic Bézier curve from a random spot below the camera to the ground point under the
 * tap, taking flyTime seconds. Update sweeps a sphere along each frame's movement. The first
 * IHittable struck takes damage, gets tomatoEffect if it is an innocent CountryBall, and the
 * tomato is destroyed. A tomato that reaches the end of its path without striking a hittable makes
 * a splash and a puddle on the planet surface before it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class LaTomatinaSystem : PlayerWeapon
{
    public Transform tomatoSource;
    
    float coolDown;

    public float flyTime = 1f;
    public float coolDownDuration = 1f;

    public float hitRadius = 0.5f;

    /// <summary>
    /// Bound, in degrees per second, on the random spin rate for each axis.
    /// </summary>
    public float rotateRange = 360;

    List<Tomato> tomatoList = new List<Tomato>();

    public DamageData damage;

    public AudioClip sound;
    public ObjectData tomatoEffect;

    public ParticleSystem tomatoPuddle;
    public ParticleSystem tomatoSplash;

    public override void activite()
    {
        base.activite();
    }

    public override void deactivite()
    {
        base.deactivite();
    }

    public override void onEarthTap(BaseEventData baseEvent)
    {
        base.onEarthTap(baseEvent);

        PointerEventData pointerEvent = baseEvent as PointerEventData;

        // Drags are ignored, so only taps throw.
        if (pointerEvent.dragging)
        {
            return;
        }

        if(getProgress() < 1)
        {
            MusicSoundController.playSound(GameController.instance.commonLibrary.globalSound.failTap, 1f);
            return;
        }

        RaycastHit raycastHit;

        if (raycastGround(pointerEvent.pressPosition, out raycastHit))
        {
            // The throw counter goes up when a tomato is launched, not when it hits.
            TempData.current.tomatoRecord++;

            coolDown = coolDownDuration;

            Tomato tomato = new Tomato();

            tomato.entity = Instantiate(tomatoSource);
            // The start point is in camera space: a random x from -10 to 10 and 4 units below the
            // camera.
            tomato.startPoint = Camera.main.transform.TransformPoint(new Vector3(Random.Range(-10f, 10f), -4, 0));
            tomato.endPoint = raycastHit.point;
            // The control point is 5 units above the midpoint along the camera's up vector, which
            // arcs the flight.
            tomato.controlPoint = (tomato.startPoint + tomato.endPoint) / 2f + Camera.main.transform.up * 5f;

            // Spin rate per axis. Update scales it by frame time before applying it.
            tomato.rotation = new Vector3(Random.Range(-rotateRange, rotateRange), Random.Range(-rotateRange, rotateRange), Random.Range(-rotateRange, rotateRange));

            tomato.entity.position = tomato.startPoint;
            tomato.entity.rotation = Random.rotation;

            tomatoList.Add(tomato);
        }
    }

    private void Update()
    {
        // When the game is effectively paused, everything is frozen, including the cooldown.
        if (Time.timeScale < 0.1f)
        {
            return;
        }

        if (coolDown > 0)
        {
            coolDown -= Time.deltaTime;
        }

        for (int i = 0; i < tomatoList.Count; i++)
        {
            Tomato tomato = tomatoList[i];

            // The position from before this frame's move is kept so the sweep covers the whole
            // step.
            Vector3 oldPoint = tomato.entity.position;

            tomato.progress += Time.deltaTime / flyTime;

            // Nested Lerps evaluate the quadratic Bézier at the current progress.
            tomato.entity.transform.position = Vector3.Lerp(Vector3.Lerp(tomato.startPoint, tomato.controlPoint, tomato.progress), Vector3.Lerp(tomato.controlPoint, tomato.endPoint, tomato.progress), tomato.progress);
            tomato.entity.transform.rotation = Quaternion.Euler(tomato.rotation * Time.deltaTime) * tomato.entity.transform.rotation;

            RaycastHit hit;

            // Sweeping a sphere of hitRadius over exactly the distance moved catches colliders
            // passed between frames.
            if (Physics.SphereCast(oldPoint, hitRadius, tomato.entity.position - oldPoint, out hit, Vector3.Distance(tomato.entity.position, oldPoint)))
            {
                IHittable hittable = hit.collider.GetComponentInParent(typeof(IHittable)) as IHittable;

                if (hittable != null)
                {
                    if (MusicSoundController.soundVolume > 0f)
                    {
                        MusicSoundController.playSound(sound, 1f);
                    }

                    ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                    emitParams.position = hit.point;

                    tomatoSplash.Emit(emitParams, 1);

                    DamageData currentDamage = damage.clone();

                    // Damage points from the impact point toward the struck collider's transform
                    // position.
                    currentDamage.direction = hit.collider.transform.position - hit.point;

                    GameController.DoDamageModify(this, currentDamage);

                    hittable.damage(currentDamage);

                    if(hittable is CountryBall)
                    {
                        CountryBall cb = hittable as CountryBall;

                        if(cb.isInnocent())
                        {
                            cb.setObject(tomatoEffect);
                        }
                    }

                    Destroy(tomato.entity.gameObject);
                    // Decrementing i after RemoveAt keeps the next tomato from being skipped.
                    tomatoList.RemoveAt(i);
                    --i;
                }
            }
            else if (tomato.progress >= 1)
            {
                if (MusicSoundController.soundVolume > 0f)
                {
                    MusicSoundController.playSound(sound, 1f);
                }

                ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
                // The splash is placed at planet.radius from the world origin, in the direction of
                // endPoint.
                emitParams.position = tomato.endPoint.normalized * GameController.instance.planet.radius;

                tomatoSplash.Emit(emitParams, 1);

                // The puddle is oriented along the direction from the origin to endPoint.
                emitParams.rotation3D = Quaternion.LookRotation(tomato.endPoint).eulerAngles;

                tomatoPuddle.Emit(emitParams, 1);

                Destroy(tomato.entity.gameObject);
                tomatoList.RemoveAt(i);
                --i;
            }
        }
    }

    public override float getProgress()
    {
        // For example, coolDownDuration 1 with coolDown 0.4 gives 0.6. Taps are accepted only once
        // this reaches 1.
        return 1f - coolDown / coolDownDuration;
    }

    /// <summary>
    /// Flight state of one thrown tomato: its spawned transform, curve points, normalised progress
    /// and spin rate.
    /// </summary>
    public class Tomato
    {
        public Transform entity;

        public Vector3 startPoint;
        public Vector3 controlPoint;
        public Vector3 endPoint;

        public float progress;

        public Vector3 rotation;
    }
}
