/*
 * Drives a hostile cannon that walks over the planet surface and fires tacos at allies. While
 * enabled it is registered as a crisis with GameController. Each frame, unless locked by an
 * electric shock, it keeps or picks a target among Ally.list. With a target it turns to face it;
 * without one it walks toward the planet's top. onShoot does the actual firing and only fires when
 * a target exists. damage lowers hp, destroys the cannon with effects at zero, and starts a
 * 10-second shock on electric hits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MexicanCannon : MonoBehaviour, IHittable
{
    public float hpMax = 5;
    public float hitRange = 16;

    float hp;

    new Animation animation;

    public AudioClip shotSFX;
    public AudioClip dieSFX;
    public GameObject dieEffect;
    public ParticleSystem shootParticle;

    /// <summary>
    /// Set by doShock. While true, Update does no targeting, turning or moving.
    /// </summary>
    bool locked;

    float period;
    float timer;

    Ally target;
    public float moveSpeed;

    public MexicanCannonTaco tacoSource;
    public Transform shootPoint;

    void Start()
    {
        animation = GetComponent<Animation>();
        GameController.instance.setHealthUI(transform, 16f);

        hp = hpMax;
    }

    void OnEnable()
    {
        GameController.registerCrisis(this);
    }

    void OnDisable()
    {
        GameController.unregisterCrisis(this);
    }

    void Update()
    {
        if (!locked)
        {
            // The target is dropped only beyond hitRange + 1, which keeps a target near the edge
            // from switching on and off. With hitRange 16, a target at 16.5 is kept and one at
            // 17.5 is dropped.
            if (target && Vector3.Distance(target.transform.position, transform.position) > hitRange + 1)
            {
                target = null;
            }

            if (target == null)
            {
                float angle = float.MaxValue;

                for (int i = 0; i < Ally.list.Count; i++)
                {
                    var other = Ally.list[i];

                    // Chooses the ally whose direction from the world origin is closest in angle
                    // to the cannon's, among allies within hitRange.
                    var a = Vector3.Angle(other.transform.position, this.transform.position);

                    if (a < angle && Vector3.Distance(other.transform.position, this.transform.position) < hitRange)
                    {
                        target = other;
                        angle = a;
                    }
                }
            }

            if (target)
            {
                animation.Play();

                var goalRotation = Quaternion.FromToRotation(transform.position, target.transform.position);
                // Turns 10% of the way toward the target each frame, with the cannon's position as
                // the up hint and a 90° tilt on top. The turn rate therefore depends on frame
                // rate.
                transform.rotation = Quaternion.LookRotation(Quaternion.Lerp(Quaternion.identity, goalRotation, 0.1f) * transform.position, transform.position) * Quaternion.Euler(90, 0, 0);
            }
            else
            {
                var standard = Quaternion.FromToRotation(Vector3.up, transform.position);

                var standardRotation = Quaternion.Inverse(standard) * transform.rotation;

                // This is the identity rotation, so the cannon heads toward world up (the planet's
                // top) at moveSpeed degrees per second.
                var planetStandard = Quaternion.FromToRotation(Vector3.up, Vector3.up);
                // World up expressed in the cannon's local frame and flattened onto the ground
                // plane. The facing turns toward it at 180° per second.
                var yView = Quaternion.Inverse(standard) * planetStandard * Vector3.up;
                yView.y = 0;
                var goalRotation = Quaternion.FromToRotation(Vector3.forward, yView);

                var goalDirection = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(standard * Vector3.up, planetStandard * Vector3.up), 1) * transform.position - transform.position;


                var nextStandard = Quaternion.RotateTowards(standard, planetStandard, Time.deltaTime * moveSpeed);
                var nextStandardRotation = Quaternion.RotateTowards(standardRotation, goalRotation, Time.deltaTime * 180);

                transform.rotation = nextStandard * nextStandardRotation;
                // Keeps the cannon on the planet surface at planet.radius from the origin.
                transform.position = (nextStandard) * Vector3.up * GameController.instance.planet.radius;
            }
        }
    }

    public void damage(DamageData damageData)
    {
        // Hits after death are ignored, so a second hit in the same frame cannot count the kill
        // twice.
        if (hp <= 0)
            return;

        FlashEffect.create(gameObject, 0.5f);

        hp -= damageData.damage;

        if (hp <= 0)
        {
            TempData.current.crisisFixedRecord++;
            MusicSoundController.playSound(dieSFX);
            var newModel = Instantiate(dieEffect);
            newModel.transform.position = transform.position;
            newModel.transform.rotation = transform.rotation;
            Destroy(gameObject);
        }
        else
        {
            if (damageData.type == DamageData.DamageType.Electric)
            {
                // Started and stopped by name so a new electric hit can stop the running shock and
                // restart its 10 seconds.
                StopCoroutine("doShock");
                StartCoroutine("doShock");
            }
        }
    }

    public float getHealthRate()
    {
        // For example, 2 of 5 hp gives 0.4. Overkill damage can make the result negative.
        return hp / hpMax;
    }

    IEnumerator doShock()
    {
        locked = true;

        float existTime = 10.0f;
        var normalRotation = this.transform.rotation;

        while (existTime > 0)
        {
            existTime -= Time.deltaTime;
            // Jitters around the rotation captured when the shock began, replacing any turning or
            // walking.
            transform.rotation = normalRotation * Quaternion.Euler(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(-5f, 5f));

            yield return null;
        }

        locked = false;
    }

    public void onShoot()
    {
        if (target == null)
            return;

        MusicSoundController.playSound(shotSFX);

        shootParticle.Play();

        var taco = Instantiate(tacoSource);
        taco.transform.position = shootPoint.position;
        // Rotating the target position 0.2% of the way toward a random rotation adds a small
        // random spread to each shot.
        taco.shootTo(Quaternion.Lerp(Quaternion.identity, UnityEngine.Random.rotation, 0.002f) * target.transform.position, target);
    }
}
