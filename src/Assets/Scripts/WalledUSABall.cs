/*
 * Drives a gun-holding ball on a spherical planet centred at the world origin that shoots at
 * immigrants without money. Each Update regenerates hp, picks the nearest such immigrant by angle
 * within attackRange, turns toward it, starts the shoot clip and stores its IHittable. Animation
 * events then call OnAnimationMessage: "shoot" applies gunDamage to the stored target, and
 * "reload" plays a sound and may eject a shell. Damage lowers hp, and reaching zero sets isDead,
 * which stops Update and message handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class WalledUSABall : CountryBallBase, IHittable
{
    [Serializable]
    public class AnimationSetting
    {
        public Animation animation;

        public AnimationClip[] idle;

        public AnimationClip shoot;
    }

    public CountryData country;

    public ObjectData outfit;

    private float hp;

    public float hpMax = 20f;

    /// <summary>
    /// Seconds to regain one hp: with 10, going from 0 to the default hpMax of 20 takes 200 s.
    /// </summary>
    public float hpRecoverTime = 10f;

    /// <summary>
    /// Degrees between this ball's and a target's position vectors, measured from the world origin.
    /// </summary>
    public float attackRange = 30f;

    public float bulletLifespan = 5f;

    public float shootBounce = 5f;

    public AnimationSetting animationSetting;

    public WallGameController main;

    public DamageData gunDamage;

    public bool enemyTest;

    public Transform shotShellSource;

    public Transform shotShellPoint;

    public AudioClip shootSound;

    public AudioClip reloadSound;

    public ParticleSystem shotgunSmoke;

    private bool isDead;

    private IHittable attackTarget;

    private void Start()
    {
        setCountry(country);
        setObject(outfit);
        hp = hpMax;
    }

    private IEnumerator gunReload()
    {
        Transform shotShell = Object.Instantiate(shotShellSource);
        shotShell.position = shotShellPoint.position;
        shotShell.rotation = shotShellPoint.rotation;
        // Random tilt of ±15° and ±25° around the point's right axis, at an integer speed of 90 to
        // 124.
        Vector3 shotShellVelocity = Quaternion.Euler(Random.Range(-15f, 15f), Random.Range(-25f, 25f), 0f) * shotShellPoint.right * Random.Range(90, 125);
        Quaternion shotShellRotation = Quaternion.Euler(Random.Range(-900f, 900f), Random.Range(-900f, 900f), Random.Range(-900f, 900f));
        float timer = 0f;
        while (timer < bulletLifespan)
        {
            // The shell moves only while above the planet surface, then rests there until
            // bulletLifespan ends.
            if (shotShell.position.magnitude > main.planet.radius)
            {
                shotShell.rotation = Quaternion.Lerp(Quaternion.identity, shotShellRotation, Time.deltaTime) * shotShell.rotation;
                shotShell.position += shotShellVelocity * Time.deltaTime;
                // Pulls the shell toward the origin at 250 units/s², then damps the velocity by 2%
                // each frame.
                shotShellVelocity += -shotShell.position.normalized * Time.deltaTime * 250f;
                shotShellVelocity *= 0.98f;
            }
            yield return null;
            timer += Time.deltaTime;
        }
        Object.Destroy(shotShell.gameObject);
    }

    private void Update()
    {
        if (isDead)
        {
            return;
        }
        hp = Mathf.Min(hpMax, hp + Time.deltaTime / hpRecoverTime);
        Transform target = null;
        float minAngle = 99999f;
        // Keeps the immigrant with the smallest angle still under attackRange.
        foreach (ImmigrantBehaviour immigrant in ImmigrantBehaviour.list)
        {
            if (!immigrant.money)
            {
                float vectorAngle = Vector3.Angle(immigrant.transform.position, base.transform.position);
                if (vectorAngle < minAngle && vectorAngle < attackRange)
                {
                    target = immigrant.transform;
                    minAngle = vectorAngle;
                }
            }
        }
        if (target)
        {
            // A new shot starts only when the shoot clip is not already playing.
            if (!animationSetting.animation.isPlaying || !animationSetting.animation.IsPlaying(animationSetting.shoot.name))
            {
                animationSetting.animation.Play(animationSetting.shoot.name);
                // gunDamage.direction keeps the full vector scaled by shootBounce; lookDirection
                // is a copy flattened to y = 0 for turning only.
                Vector3 lookDirection = gunDamage.direction = (target.position - base.transform.position).normalized * shootBounce;
                lookDirection.y = 0f;
                base.transform.DORotateQuaternion(Quaternion.LookRotation(lookDirection), 0.1f);
                // Stored for the later "shoot" event; it is null if the target has no IHittable in
                // its parents.
                attackTarget = target.GetComponentInParent<IHittable>();
            }
        }
        else if (!animationSetting.animation.isPlaying)
        {
            // Picks a random idle clip, so idle must be non-empty.
            resetPose();
            animationSetting.animation.Play(animationSetting.idle[Random.Range(0, animationSetting.idle.Length)].name);
        }
    }

    public void damage(DamageData damageData)
    {
        if (!isDead)
        {
            FlashEffect.create(base.gameObject, 0.5f);
            hp -= damageData.damage;
            if (hp <= 0f)
            {
                isDead = true;
            }
        }
    }

    /// <summary>
    /// For example, 10 of 20 gives 0.5; a lethal hit can make it negative.
    /// </summary>
    public float getHealthRate()
    {
        return hp / hpMax;
    }

    /// <summary>
    /// Receives animation events; any message other than "shoot" or "reload" is ignored.
    /// </summary>
    public void OnAnimationMessage(string message)
    {
        if (isDead)
        {
            return;
        }
        if (message == "shoot")
        {
            shotgunSmoke.Play();
            MusicSoundController.playSound(shootSound, 1f);
            if (attackTarget != null)
            {
                attackTarget.damage(gunDamage);
            }
        }
        else if (message == "reload")
        {
            MusicSoundController.playSound(reloadSound, 1f);
            if (!MainData.settingData.downgradeGraphic)
            {
                StartCoroutine("gunReload");
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < 24; i++)
        {
            // Draws a 24-segment ring on the planet surface at attackRange degrees from world up;
            // 360 * i / 24 is exactly 15 * i.
            Vector3 from = Quaternion.Euler(attackRange, 360 * i / 24, 0f) * Vector3.up * GameController.instance.planet.radius;
            Vector3 to = Quaternion.Euler(attackRange, 360 * (i + 1) / 24, 0f) * Vector3.up * GameController.instance.planet.radius;
            Gizmos.DrawLine(from, to);
        }
    }
}
