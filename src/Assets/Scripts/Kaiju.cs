/*
 * A crisis controlled by a gigantic monster
 */

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a giant monster that alternates between a beam attack and wandering the planet's surface,
/// and takes damage through a child RepulsiveObject. doNextAction stops whatever action coroutine
/// is running, then starts a new one, and each action calls it again when it finishes;
/// currentCoroutine always holds the running action. Every frame, Update pushes nearby country
/// balls. While the beam particle emits, Update also sphere-casts the beam. onBlowStart and
/// onBlowEnd toggle that emission. Damage can interrupt the action loop with a shock coroutine or
/// end it with goDie, which sets dead and destroys the object.
/// </summary>
public class Kaiju : MonoBehaviour, IHittable
{
    /// <summary>
    /// The cache fields keep each part's rest rotation, so wandering applies offsets to a fixed
    /// base instead of piling rotations up frame after frame.
    /// </summary>
    [System.Serializable]
    public class Parts
    {
        public Transform rightHand;
        public Transform leftHand;
        public Transform rightFoot;
        public Transform leftFoot;
        public Transform rightEye;
        public Transform leftEye;
        public Transform beamPoint;
        public Transform joint1;
        public Transform joint2;
        public Transform joint3;
        [System.NonSerialized]
        public Quaternion rightHandCache;
        [System.NonSerialized]
        public Quaternion leftHandCache;
        [System.NonSerialized]
        public Quaternion rightEyeCache;
        [System.NonSerialized]
        public Quaternion leftEyeCache;
        [System.NonSerialized]
        public Quaternion joint1Cache;
        [System.NonSerialized]
        public Quaternion joint2Cache;
        [System.NonSerialized]
        public Quaternion joint3Cache;
    }
    public Parts parts;
    // animation
    [System.NonSerialized]
    public Coroutine currentCoroutine;
    /// <summary>
    /// Measured ground speed, which scales the foot swing. OnEnable resets it so a stale value is
    /// not used.
    /// </summary>
    float movePerSecond;
    Vector3 lastPosition;
    public float walkDamage = 2;
    public float blowDamage = 6;
    public float footSwingMultiply = 3;
    public float speed = 20;
    public float rotate = 10;
    public float randomMultiply = 0.2f;
    public Animation animation;
    public ParticleSystem blowParticle;
    public AnimationClip blowAnimation;
    public AnimationClip dieAnimation;
    public float blowRadius = 25;
    public float blowDistance = 50;
    public DamageData damagePush;
    public DamageData damageShoot;
    public float pushBounce = 1;
    public float shootBounce = 1;
    /// <summary>
    /// Set only by goDie; once true, beam damage and incoming damage are ignored.
    /// </summary>
    bool dead;

    private void Awake()
    {
        // Stopping the particle keeps the beam from dealing damage until emission is switched back
        // on.
        blowParticle.Stop();
        GameController.instance.setHealthUI(transform, 25, false);
        // Rest rotations must be captured before OnEnable starts the first action, because
        // doWander reads them.
        parts.leftHandCache = parts.leftHand.localRotation;
        parts.rightHandCache = parts.rightHand.localRotation;
        parts.rightEyeCache = parts.rightEye.localRotation;
        parts.leftEyeCache = parts.leftEye.localRotation;
        parts.joint1Cache = parts.joint1.localRotation;
        parts.joint2Cache = parts.joint2.localRotation;
        parts.joint3Cache = parts.joint3.localRotation;
    }

    private void OnEnable()
    {
        // Resetting lastPosition keeps the first wander frame from measuring a jump from an old
        // position.
        lastPosition = transform.position;
        movePerSecond = 0;
        doNextAction();
    }

    void Start()
    {
        GameController.registerCrisis(this);
    }

    private void OnDestroy()
    {
        GameController.unregisterCrisis(this);
    }

    /// <summary>
    /// Stopping the previous coroutine keeps only one action running. The split is about 40%
    /// shooting and 60% wandering.
    /// </summary>
    public void doNextAction()
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }
        if (Random.value < 0.4f)
        {
            currentCoroutine = StartCoroutine("doShoot");
        }
        else
        {
            currentCoroutine = StartCoroutine("doWander");
        }
    }

    IEnumerator doShoot()
    {
        animation.Play();
        // Waits one frame before polling isPlaying, then hands control back to doNextAction once
        // the clip ends.
        yield return null;
        while (animation.isPlaying)
        {
            yield return null;
        }
        doNextAction();
    }

    IEnumerator doWander()
    {
        // With integer arguments this Range excludes the maximum, so the walk lasts 5 to 11 whole
        // seconds.
        float time = Random.Range(5, 12);
        while (time > 0)
        {
            // Converts linear speed into degrees of arc. For example, radius 100 and speed 20 give
            // 20 / 628.3 * 360 ≈ 11.5 degrees per second.
            float anglePerSecond = speed / (GameController.instance.planet.radius * Mathf.PI * 2) * 360;
            // Noise in 0..1 is mapped to -1..1, scaled by 5, rounded and clamped, so the turn is
            // -1, 0 or 1. Noise within about ±0.1 of 0.5 walks straight. The instance ID seeds the
            // noise per monster.
            var curve = Mathf.Clamp(Mathf.Round((Mathf.PerlinNoise(gameObject.GetInstanceID(), Time.time * randomMultiply) * 2 - 1) * 5), -1, 1);
            transform.rotation = transform.rotation * Quaternion.Euler(0, Time.deltaTime * rotate * curve, 0);
            // Pitching about the right axis carries the monster forward over the sphere. Setting
            // the position from up then keeps it at planet radius from the world origin.
            transform.rotation = Quaternion.AngleAxis(Time.deltaTime * anglePerSecond, transform.right) * transform.rotation;
            transform.position = transform.up * GameController.instance.planet.radius;
            movePerSecond = Vector3.Distance(lastPosition, transform.position) / Time.deltaTime;
            lastPosition = transform.position;
            // parts update
            parts.rightHand.localRotation = parts.rightHandCache * Quaternion.Euler(Mathf.Sin(Time.time * Mathf.PI) * 20, 0, 0);
            parts.leftHand.localRotation = parts.leftHandCache * Quaternion.Euler(Mathf.Sin(Time.time * Mathf.PI + Mathf.PI) * 20, 0, 0);
            // The feet use absolute angles, and their amplitude grows with the measured speed.
            parts.rightFoot.localEulerAngles = new Vector3(Mathf.Sin(Time.time * Mathf.PI) * movePerSecond * footSwingMultiply, 0, 0);
            parts.leftFoot.localEulerAngles = new Vector3(Mathf.Sin(Time.time * Mathf.PI + Mathf.PI) * movePerSecond * footSwingMultiply, 0, 0);
            parts.rightEye.localRotation = parts.rightEyeCache * Quaternion.Euler(Mathf.PerlinNoise(0, Time.time * 4) * 90, Mathf.PerlinNoise(10, Time.time * 4) * 90, 0);
            parts.leftEye.localRotation = parts.leftEyeCache * Quaternion.Euler(Mathf.PerlinNoise(20, Time.time * 4) * 90, Mathf.PerlinNoise(30, Time.time * 4) * 90, 0);
            time -= Time.deltaTime;
            yield return null;
        }
        doNextAction();
    }

    IEnumerator doShock()
    {
        var time = 10f;
        var rotation = transform.rotation;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
            // Jitters yaw by up to ±10 degrees around the rotation captured at the start, for 10
            // seconds, without accumulating.
            transform.rotation = rotation * Quaternion.Euler(0, Random.Range(-10f, 10f), 0);
        }
        yield return null;
        doNextAction();
    }

    void Update()
    {
        // bounce other country balls
        foreach (var ball in CountryBall.list)
        {
            // This push runs even after death, because the dead check comes after it.
            if (Vector3.Distance(ball.transform.position, transform.position) < 12)
            {
                // Cloning leaves the shared damagePush template unchanged when sender and
                // direction are set.
                var damageData = damagePush.clone();
                damageData.sender = this;
                damageData.direction = (ball.transform.position - transform.position).normalized * pushBounce;
                ball.damage(damageData);
            }
        }
        // blow damage
        if (dead)
        {
            return;
        }
        if (blowParticle.isEmitting)
        {
            // The cast starts one radius ahead of the beam point and sweeps blowDistance forward.
            var hits = Physics.SphereCastAll(parts.beamPoint.position + parts.beamPoint.forward * blowRadius, blowRadius, parts.beamPoint.forward, blowDistance);
            // A ball with several hit colliders is damaged only once per frame.
            var blown = new HashSet<CountryBall>();
            foreach (var hit in hits)
            {
                var ball = hit.collider.GetComponentInParent<CountryBall>();
                if (ball && blown.Add(ball))
                {
                    var damageData = damageShoot.clone();
                    damageData.sender = this;
                    damageData.direction = (ball.transform.position - transform.position).normalized * shootBounce;
                    ball.damage(damageData);
                }
            }
        }
    }

    IEnumerator goDie()
    {
        // Setting dead first stops beam damage and further hits while the death clip plays.
        dead = true;
        animation.Play(dieAnimation.name);
        blowParticle.Stop();
        yield return null;
        while (true)
        {
            if (animation.isPlaying)
            {
                yield return null;
            }
            else
            {
                // Two seconds after the clip ends, the monster leaves smoke and destroys itself,
                // and OnDestroy then unregisters it.
                yield return new WaitForSeconds(2);
                break;
            }
        }
        Instantiate(Resources.Load("Prefabs/Smoke"), transform.position + transform.up * 4, Quaternion.identity);
        Destroy(gameObject);
    }

    public void damage(DamageData damageData)
    {
        if (dead)
        {
            return;
        }
        // Health lives on the first child RepulsiveObject. Hits are ignored if there is none or
        // its hp is already zero.
        var part = GetComponentInChildren<RepulsiveObject>();
        if (part && part.hp > 0)
        {
            part.damage(damageData.damage);
            if (part.hp <= 0)
            {
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                }
                StartCoroutine("goDie");
            }
            else if (damageData.type == DamageData.DamageType.Electric)
            {
                // An electric hit cancels the beam and the current action. doShock later resumes
                // the loop.
                blowParticle.Stop();
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                }
                currentCoroutine = StartCoroutine("doShock");
            }
            FlashEffect.create(gameObject, 0.5f);
        }
    }

    public float getHealthRate()
    {
        var part = GetComponentInChildren<RepulsiveObject>();
        if (part == null)
        {
            return 0;
        }
        // Current over maximum hp; for example, 30 of 60 gives 0.5.
        return part.hp / part.data.hp;
    }

    public void onBlowStart()
    {
        // Emission is what enables beam damage in Update.
        blowParticle.Play();
    }

    public void onBlowEnd()
    {
        blowParticle.Stop();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(parts.beamPoint.position, blowRadius);
        Gizmos.DrawWireSphere(parts.beamPoint.position + parts.beamPoint.forward * blowDistance, blowRadius);
    }
}
