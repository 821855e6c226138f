/*
 * Fires a stream of flame shots at the ground point under the crosshair while the weapon is active
 * and at least one pointer is held on the earth. After a warm-up period, shots spawn at fireEmit
 * per second, each jittered by up to shootError degrees. Each shot is a Fire record that moves
 * along a quadratic Bézier curve from below the camera, over a raised midpoint, to its target in
 * throwDuration seconds. Update moves every Fire. On arrival, or when checkHit finds an overlap
 * during particle emission, the shot damages each IHittable in effectiveRadius once and attaches a
 * FlameBurn copy if the target has none.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlameThrowSystem : PlayerWeapon
{
    public float warmUpTime = 0.4f;
    public float throwDuration = 2.0f;

    public RectTransform crosshair;
    /// <summary>
    /// Set in Start. Its alpha rises from 0.5 to 1 over the warm-up.
    /// </summary>
    Graphic crosshairImage;

    /// <summary>
    /// Pointers currently held on the earth, added and removed by the pointer start and end
    /// overrides. Firing continues only while this list is non-empty.
    /// </summary>
    List<PointerEventData> touchList = new List<PointerEventData>();
    /// <summary>
    /// Shots in flight. An entry leaves when its lifespan reaches 1 or when checkHit reports an
    /// overlap.
    /// </summary>
    List<Fire> fireList = new List<Fire>();

    /// <summary>
    /// Elapsed warm-up time. It is only increased while it is below warmUpTime, so it stops growing
    /// once warm-up finishes.
    /// </summary>
    float timer = 0f;

    public FlameBurn flameSource;

    public AudioSource flameSound;

    public float particleFrequency = 4f;
    public float fireEmit = 4f;
    public float shootError = 1f;
    public float effectiveRadius = 5f;

    public ParticleSystem flameParticle;

    /// <summary>
    /// attackTimer measures time since the last shot, and effectTimer measures time since the last
    /// particle emission.
    /// </summary>
    float attackTimer;
    float effectTimer;

    public DamageData damage;

    private void Start()
    {
        crosshair.gameObject.SetActive(_isActiviated);
        crosshairImage = crosshair.GetComponent<Graphic>();
        crosshairImage.color = new Color(1f, 1f, 1f, 0.5f);
    }

    bool isInit;
    Vector3 crosshairPosition;

    Tween startingTween;

    public override void activite()
    {
        base.activite();

        // The rest position is captured only once. Later activations then tween back to the same
        // spot even if an earlier tween left the crosshair offset.
        if (!isInit)
        {
            crosshairPosition = crosshair.localPosition;
            isInit = true;
        }

        crosshair.gameObject.SetActive(true);
        // The crosshair starts 50 units below its rest position and eases back over 0.5 seconds.
        crosshair.localPosition = crosshairPosition + new Vector3(0, -50f, 0);
        startingTween = crosshair.DOLocalMove(crosshairPosition, 0.5f).SetEase(Ease.InBack);
    }

    public override void deactivite()
    {
        base.deactivite();

        crosshair.gameObject.SetActive(false);
        flameSound.Stop();
    }

    private void Update()
    {
        if (_isActiviated && touchList.Count > 0)
        {
            if (timer >= warmUpTime)
            {
                attackTimer += Time.deltaTime;

                if (MusicSoundController.soundVolume > 0f && !flameSound.isPlaying)
                {
                    flameSound.Play();
                    // Playback starts at a random point in the clip, so repeated starts don't
                    // always sound the same.
                    flameSound.time = Random.value * flameSound.clip.length;
                }
            }
            else
            {
                timer += Time.deltaTime;

                if (timer >= warmUpTime)
                {
                    // Priming attackTimer just above the shot interval fires the first shot on
                    // this same frame. For example, fireEmit 4 gives 0.26, which is greater than
                    // 0.25.
                    attackTimer = 1f / fireEmit + 0.01f;
                }
            }

            // Alpha follows warm-up progress. For example, timer 0.2 of warmUpTime 0.4 gives 0.75.
            crosshairImage.color = new Color(1, 1, 1, 0.5f + 0.5f * timer / warmUpTime);
        }
        else
        {
            if (flameSound.isPlaying)
            {
                flameSound.Stop();
            }

            // A release within 0.1 seconds of the first touch counts as a tap, and the primed
            // attackTimer fires one shot this frame. Any other release resets both timers.
            if (timer > 0 && timer < 0.1f)
            {
                attackTimer = 1f / fireEmit + 0.01f;
                timer = 0;
            }
            else
            {
                attackTimer = 0;
                timer = 0;
            }


            crosshairImage.color = new Color(1, 1, 1, 0.5f);
        }

        // A fireEmit of zero or less disables shooting and also avoids dividing by zero.
        if(fireEmit > 0 && attackTimer > 1f / fireEmit)
        {
            attackTimer = 0;

            // A null camera converts the crosshair's position as if it sits on a screen-space
            // overlay canvas.
            Vector3 crosshairScreenPosition = RectTransformUtility.WorldToScreenPoint(null, crosshair.position);

            Ray ray = Camera.main.ScreenPointToRay(crosshairScreenPosition);
            // The ray is rotated by a random angle of up to shootError degrees on each axis.
            ray.direction = Quaternion.Euler(Random.Range(-shootError, shootError), Random.Range(-shootError, shootError), Random.Range(-shootError, shootError)) * ray.direction;

            RaycastHit raycastHit;

            if (raycastGround(ray, out raycastHit))
            {
                Fire fire = new Fire();
                // The start point is 4 units below the camera, and the control point is 10 units
                // above the midpoint along the camera's up vector.
                fire.startPosition = Camera.main.transform.position - Camera.main.transform.up * 4;
                fire.targetPosition = raycastHit.point;
                fire.curvePosition = (fire.startPosition + fire.targetPosition) / 2f + Camera.main.transform.up * 10f;

                fireList.Add(fire);
            }

            
        }

        for (int i = 0; i < fireList.Count; i++)
        {
            Fire fire = fireList[i];

            // Lifespan is normalised from 0 to 1. With throwDuration 2, it reaches 1 after two
            // seconds.
            fire.lifespan += Time.deltaTime / throwDuration;

            if(fire.lifespan >= 1f)
            {
                // Decrementing i after RemoveAt keeps the next entry from being skipped.
                fireList.RemoveAt(i);
                --i;

                Collider[] allofColliders = Physics.OverlapSphere(fire.targetPosition, effectiveRadius);

                // The template damage is cloned before it is modified. One modified copy is shared
                // by every target of this blast.
                DamageData currentDamage = damage.clone();
                GameController.DoDamageModify(this, currentDamage);
                // The set ensures that an object with several colliders is damaged only once per
                // blast.
                HashSet<IHittable> hittables = new HashSet<IHittable>();

                foreach (Collider c in allofColliders)
                {
                    IHittable hittable = c.GetComponentInParent(typeof(IHittable)) as IHittable;

                    if (hittable != null && hittables.Add(hittable))
                    {
                        hittable.damage(currentDamage);
                        MonoBehaviour mb = hittable as MonoBehaviour;
                        FlameBurn fb = mb.GetComponentInChildren<FlameBurn>();

                        // Only targets without a FlameBurn child are ignited and counted in
                        // flamethrowRecord. Targets that are already burning are still damaged.
                        if (fb == null)
                        {
                            TempData.current.flamethrowRecord++;

                            fb = Instantiate(flameSource);
                            fb.transform.parent = mb.transform;
                            fb.transform.localPosition = Vector3.zero;
                            fb.transform.localEulerAngles = new Vector3(-90, 0, 0);
                        }
                    }
                }
            }
        }

        effectTimer += Time.deltaTime;

        // One particle is emitted per shot every 1/particleFrequency seconds. For example,
        // particleFrequency 4 gives one emission every 0.25 seconds.
        if (effectTimer > 1f / particleFrequency)
        {
            effectTimer = 0f;

            ParticleSystem.EmitParams parameter = new ParticleSystem.EmitParams();

            for (int i = 0; i < fireList.Count; i++)
            {
                Fire fire = fireList[i];

                // Nested Lerps evaluate the quadratic Bézier at the current lifespan.
                parameter.position = Vector3.Lerp(Vector3.Lerp(fire.startPosition, fire.curvePosition, fire.lifespan), Vector3.Lerp(fire.curvePosition, fire.targetPosition, fire.lifespan), fire.lifespan);
                // A point slightly ahead in curve parameter is sampled to give the particle its
                // direction of travel.
                Vector3 nextPosition = Vector3.Lerp(Vector3.Lerp(fire.startPosition, fire.curvePosition, fire.lifespan + Time.deltaTime), Vector3.Lerp(fire.curvePosition, fire.targetPosition, fire.lifespan + Time.deltaTime), fire.lifespan + Time.deltaTime);
                // Particle size scales from 20% to 100% of a random startSize sample as the shot
                // travels.
                parameter.startSize = flameParticle.main.startSize.Evaluate(Random.value) * Mathf.Lerp(0.2f, 1.0f, fire.lifespan);
                parameter.velocity = (nextPosition - parameter.position) / Time.deltaTime / 3f;

                flameParticle.Emit(parameter, 1);

                // Any collider in range, even one without IHittable, ends the shot early after
                // dealing damage.
                if(checkHit(parameter.position))
                {
                    fireList.RemoveAt(i);
                    --i;
                }
            }
        }
    }

    /// <summary>
    /// Applies the same blast as on arrival at the given position. Returns true whenever the
    /// overlap contains any collider at all.
    /// </summary>
    public bool checkHit(Vector3 position)
    {
        Collider[] allofColliders = Physics.OverlapSphere(position, effectiveRadius);

        DamageData currentDamage = damage.clone();
        GameController.DoDamageModify(this, currentDamage);
        HashSet<IHittable> hittables = new HashSet<IHittable>();

        foreach (Collider c in allofColliders)
        {
            IHittable hittable = c.GetComponentInParent(typeof(IHittable)) as IHittable;

            if (hittable != null && hittables.Add(hittable))
            {
                hittable.damage(currentDamage);
                MonoBehaviour mb = hittable as MonoBehaviour;
                FlameBurn fb = mb.GetComponentInChildren<FlameBurn>();

                if (fb == null)
                {
                    TempData.current.flamethrowRecord++;

                    fb = Instantiate(flameSource);
                    fb.transform.parent = mb.transform;
                    fb.transform.localPosition = Vector3.zero;
                    fb.transform.localEulerAngles = new Vector3(-90, 0, 0);
                }
            }
        }

        return allofColliders.Length > 0;
    }

    public override void onEarthPointerStart(BaseEventData baseEvent)
    {
        base.onEarthPointerStart(baseEvent);

        PointerEventData pointerEvent = baseEvent as PointerEventData;
        // The event object is stored as given. The matching end event removes it by the same
        // reference.
        touchList.Add(pointerEvent);
    }

    public override void onEarthPointerEnd(BaseEventData baseEvent)
    {
        base.onEarthPointerEnd(baseEvent);

        PointerEventData pointerEvent = baseEvent as PointerEventData;

        touchList.Remove(pointerEvent);
    }

    public override void onEarthTap(BaseEventData baseEvent)
    {
        base.onEarthTap(baseEvent);

        PointerEventData pointerEvent = baseEvent as PointerEventData;
    }

    /// <summary>
    /// Plain data for one shot: its curve points and its normalised progress.
    /// </summary>
    public class Fire
    {
        public Vector3 startPosition;
        public Vector3 targetPosition;
        public Vector3 curvePosition;

        public float lifespan;
    }
}
