/*
 * An enemy UFO that rises into place, wanders over the surface of a spherical planet and fires a
 * charged beam at a nearby ally. While not locked, each frame it moves along a great circle and
 * then either tracks its current target or picks a new one and starts doAttack. Its heading steers
 * toward the planet's top, is pushed farther away with Perlin jitter once inside the invade zone,
 * and is repelled by the other UFOs in the shared static list. Electric hits lock it in a shaking
 * doShock, and dropping to zero hp stops the other coroutines and runs goDie, which destroys the
 * object.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SombreroUFO : MonoBehaviour, IHittable
{
    public LineRenderer deathRay;
    public Transform entity;
    public Renderer ufoRenderer;
    public SimpleRotate simpleRotate;
    public AnimationCurve riseAnimation;
    public float hpMax = 5;
    /// <summary>
    /// Current health, starting at hpMax; at or below zero the UFO is dying.
    /// </summary>
    private float hp;

    public float floatSpeed;

    //sound
    public AudioClip chargeSound;
    public AudioClip shootSound;
    private AudioSource chargeSoundSource;

    //attack
    public float hitRange = 16f;
    public float shootDamage;

    //die
    public AudioClip dieSFX;
    public GameObject dieEffect;

    //private
    private Ally attackingTarget;

    /// <summary>
    /// While true, Update skips movement and targeting; doShock and goDie set it.
    /// </summary>
    private bool locked;

    //random invade
    public Vector3 targetDirection;

    /// <summary>
    /// Every live UFO, added in Start and removed in OnDestroy, used for mutual repulsion.
    /// </summary>
    public static List<SombreroUFO> list = new List<SombreroUFO>();

    void Start()
    {
        hp = hpMax;

        // Keeps the entity's designed height so the health bar sits 12 above it and the entity can
        // tween back up to it from zero over 2 seconds.
        float previousLocal = entity.transform.localPosition.y;

        GameController.instance.setHealthUI(transform, previousLocal + 12f, false);

        entity.transform.localPosition = new Vector3(0, 0f, 0);
        entity.transform.DOLocalMoveY(previousLocal, 2f)
            .SetEase(riseAnimation);

        deathRay.enabled = false;

        list.Add(this);
    }

    void Update()
    {
        if (!locked)
        {
            UpdatePosition();
            UpdateAttack();
        }
    }

    private void UpdateAttack()
    {
        // A held target means doAttack is running, so the ray endpoints just follow the entity and
        // target.
        if (attackingTarget)
        {
            deathRay.SetPosition(0, entity.position);
            deathRay.SetPosition(1, attackingTarget.transform.position);
        }
        else
        {
            float closestAngle = float.MaxValue;
            for (int i = 0; i < Ally.list.Count; i++)
            {
                Ally ally = Ally.list[i];
                // The angle between position vectors is their angular separation around the planet
                // centre, so the ally nearest around the sphere wins among those within hitRange
                // in straight-line distance.
                float angle = Vector3.Angle(ally.transform.position, transform.position);
                if (angle < closestAngle && Vector3.Distance(ally.transform.position, transform.position) < hitRange)
                {
                    attackingTarget = ally;
                    closestAngle = angle;
                }
            }

            if (attackingTarget)
            {
                // Started by name so damage can stop it with StopCoroutine("doAttack").
                StartCoroutine("doAttack", attackingTarget);
            }
        }
    }

    public IEnumerator doAttack(Ally target)
    {
        if (chargeSound)
        {
            chargeSoundSource = MusicSoundController.playSound(chargeSound, 0.8f);
        }

        float time = 0;
        // Charges for one second while scrolling the emission texture; a destroyed target resets
        // the texture and ends it early, and attackingTarget then reads null so a new search
        // starts.
        while (time < 1f || target == null)
        {
            ufoRenderer.material.SetTextureOffset("_EmmTex", new Vector2(0, -time));

            if (target == null)
            {
                ufoRenderer.material.SetTextureOffset("_EmmTex", new Vector2(0, 0));

                yield break;
            }
            yield return null;
            time += Time.deltaTime;
        }

        WallGameController instance = GameController.getInstance<WallGameController>();

        // When the target is the player's own object, damage goes to the game's health instead of
        // through IHittable.
        if (instance && instance.us.gameObject == target.gameObject)
        {
            GameController.getInstance<WallGameController>().changeHealth(-shootDamage);
        }
        else
        {
            var hittable = target.GetComponent<IHittable>();
            hittable.damage(new DamageData
            {
                sender = this,
                damage = shootDamage,
                type = DamageData.DamageType.Normal,
                direction = (target.transform.position - transform.position).normalized
            });
        }

        ufoRenderer.material.SetTextureOffset("_EmmTex", new Vector2(0, 0));
        deathRay.enabled = true;
        deathRay.endColor = deathRay.startColor = Color.white;

        //fade
        deathRay.DOColor(new Color2(Color.white, Color.white), new Color2(Color.clear, Color.clear), 1f);

        if (shootSound)
        {
            MusicSoundController.playSound(shootSound, 1f);
        }
        // Keeping attackingTarget set for another second stops UpdateAttack from retargeting,
        // acting as a cooldown.
        yield return new WaitForSeconds(1f);
        attackingTarget = null;
        yield return null;
    }

    private void UpdatePosition()
    {
        WallGameController wall = GameController.getInstance<WallGameController>();
        // Converts one world unit of arc to degrees: with radius 10 the circumference is about
        // 62.83, so one unit is about 5.73°; floatSpeed is converted to degrees per second the
        // same way.
        float unitAngle = 1f / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
        float currentFloatSpeed = floatSpeed / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;

        var velocity = transform.forward;
        //force to escape when close to horizontal
        var target = GameController.instance.planet.radius * Vector3.up;

        if (Vector3.Angle(Vector3.up, transform.position) < wall.invadeAngle * 1.2f)
        {
            var rightAngle = Quaternion.FromToRotation(target, transform.position);
            target = rightAngle * Quaternion.Euler(
                (Mathf.PerlinNoise(0, Time.time) * 2 - 1) * 20f
                , (Mathf.PerlinNoise(100, Time.time) * 2 - 1) * 20f
                , (Mathf.PerlinNoise(100, Time.time) * 2 - 1) * 20f
            ) * transform.position;
        }

        Debug.DrawLine(transform.position, target);

        // Rotating the position 0.01 rad toward the target gives a nearby point whose offset is
        // the local direction toward the target.
        var partialDirection = Vector3.RotateTowards(transform.position, target, 0.01f * 1f, 0.0f);

        velocity += (partialDirection - transform.position).normalized;

        for (int i = 0; i < list.Count; i++)
        {
            SombreroUFO other = list[i];
            if (this == other)
            {
                continue;
            }
            var angle = Vector3.Angle(transform.position, other.transform.position);

            // Repulsion starts within 20 units of arc and grows linearly: at 10 units apart the
            // factor is 0.5, reaching 1 when overlapping.
            angle = 20f * unitAngle - angle;
            if (angle > 0)
            {
                velocity -= (other.transform.position - transform.position) * Mathf.Clamp01(angle / (20f * unitAngle));
            }
        }

        velocity = MathUtil.direction2Tangent(velocity, transform.position);
        targetDirection = velocity.normalized;

        // Turns at most π radians per second toward the desired heading.
        if (targetDirection.magnitude != 0)
        {
            //rotate and go to target direction
            transform.forward =
                Vector3.RotateTowards(transform.forward, targetDirection, Mathf.PI * Time.deltaTime, 0);
        }

        //slow down when facing away from the target direction
        if (targetDirection.magnitude != 0 && Vector3.Dot(transform.forward, targetDirection) < 0)
        {
            // A dot in [-1, 0) gives a factor from 0 to 1: facing straight away stops the UFO,
            // perpendicular keeps full speed.
            currentFloatSpeed *= Vector3.Dot(transform.forward, targetDirection) + 1f;
        }

        //float only on cycle line
        Quaternion currentQ = Quaternion.AngleAxis(currentFloatSpeed * Time.deltaTime
            , Vector3.Cross(transform.position, transform.forward));
        // Rotating the position about an axis perpendicular to both position and forward keeps its
        // distance from the centre, so it travels along a great circle.
        transform.position = currentQ * transform.position;

        //ring rotate
        var updateRingDir = Vector3.Cross(transform.forward, transform.position);
        // The double cross product leaves the part of forward perpendicular to the position, so
        // the UFO faces along the surface with up pointing out of the planet.
        updateRingDir = Vector3.Cross(updateRingDir, -transform.position);
        transform.rotation = Quaternion.LookRotation(updateRingDir, transform.position);
    }

    public void damage(DamageData damageData)
    {
        // Ignores hits once dying so goDie starts only once.
        if (hp <= 0)
        {
            return;
        }

        FlashEffect.create(ufoRenderer.gameObject, 0.5f);

        hp -= damageData.damage;
        if (hp <= 0)
        {
            StopCoroutine("doShock");
            StopCoroutine("doGetClose");
            StopCoroutine("doAttack");
            StartCoroutine("goDie");
        }
        else if (damageData.type == DamageData.DamageType.Electric)
        {
            StopCoroutine("doShock");
            // Restarting resets the 10-second shake.
            StartCoroutine("doShock");
        }
    }

    public float getHealthRate()
    {
        return hp / hpMax;
    }

    IEnumerator doShock()
    {
        locked = true;
        var timer = 10f;

        // Jitter is applied around the starting rotation each frame instead of accumulating.
        Quaternion nextRotation = transform.rotation;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;

            transform.rotation = nextRotation
                * Quaternion.Euler(Random.Range(-5f, 5f), Random.Range(-10f, 10f), Random.Range(-5f, 5f));
        }
        locked = false;
        yield return null;
    }

    IEnumerator goDie()
    {
        TempData.current.crisisFixedRecord++;

        locked = true;

        if (chargeSoundSource)
        {
            Destroy(chargeSoundSource);
        }

        ufoRenderer.material.SetTextureOffset("_EmmTex", new Vector2(0, 0));

        var originalPosition = entity.localPosition;

        MusicSoundController.playSound(dieSFX, 1f);

        float timer = 0;
        // Timer advances by half the frame time, so the sink to the local origin, spinning three
        // turns at a 30° tilt, lasts two seconds.
        while (timer < 1f)
        {
            timer += Time.deltaTime / 2f;
            yield return null;

            entity.localPosition = Vector3.Lerp(originalPosition, new Vector3(0, 0, 0), timer);
            entity.localRotation = Quaternion.FromToRotation(
                Vector3.up,
                Quaternion.Euler(0, timer * 360 * 3, 0) * Quaternion.Euler(0, 0, 30) * Vector3.up);
        }

        var died = Instantiate(dieEffect);
        died.transform.position = transform.position;
        died.transform.rotation = transform.rotation;

        Destroy(gameObject);
    }


    void OnDestroy()
    {
        list.Remove(this);
    }
}
