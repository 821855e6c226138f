/*
 * An emulk unit that walks over the spherical planet, hunting the nearest trooper or, when there
 * is none, the nearest farm that still has crop. Each frame Update picks a target and blends in a
 * push away from nearby emulks. It then attacks, eats or walks along a great circle, switching
 * animation only when the action changes. Lethal damage puts it in the Die state, after which
 * Update does nothing. onAttack delivers the hit to the trooper, and onDie pays score and removes
 * the object. A static list of live emulks feeds the separation step.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections.Generic;

public class Emulk : MonoBehaviour, IHittable
{
    public enum Action
    {
        Walk,
        Attack,
        Eat,
        Die,
    }

    /// <summary>
    /// Filled and emptied by OnEnable and OnDisable, and read by each emulk to steer away from the
    /// others.
    /// </summary>
    public static List<Emulk> list = new List<Emulk>();
    public Action action = Action.Walk;
    public Animation entity;
    /// <summary>
    /// Unit steering heading on the surface, recomputed each Update and drawn by the gizmo.
    /// </summary>
    [NonSerialized] public Vector3 targetDirection;
    public float hpMax = 3;
    public float speed = 10;
    public float rotateSpeed = 180;
    public float bounce = 1;
    public float eatSpeed = 0.01f;
    public int score = 10;
    /// <summary>
    /// Zero until Start copies hpMax.
    /// </summary>
    private float hp;
    public Animation animation;
    public float damagePerHit = 0.1f;
    public float hitRange = 16;
    public Texture profile;
    public string speak;

    void OnEnable()
    {
        list.Add(this);
        GameController.registerCrisis(this);
        GameController.instance.setHealthUI(transform, 16, false);

        action = Action.Walk;
        animation.Play();
        GameController.instance.npcSpeak.countrySpeak(profile, speak);
    }

    void OnDisable()
    {
        list.Remove(this);
        GameController.unregisterCrisis(this);
    }

    private void Start()
    {
        hp = hpMax;
    }

    /// <summary>
    /// Chosen once and kept until Unity reports it destroyed, because the search below runs only
    /// while it is null.
    /// </summary>
    private TrooperCountryBall targetTrooper;

    void Update()
    {
        if (action == Action.Die) return;
        // Degrees of planet angle per unit of surface distance, used to turn lengths such as 20
        // into angles.
        var angleSpeed =
            1 / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
        var currentHeading = transform.forward;
        var nextAction = Action.Walk;

        #region Direction

        if (targetTrooper == null)
        {
            var troopers = Ally.GetSpecific<TrooperCountryBall>();

            var closestAngle = float.MaxValue;
            for (var i = 0; i < troopers.Count; i++)
            {
                var trooper = troopers[i];

                // The angle between position vectors measures separation over the sphere, so the
                // nearest trooper has the smallest angle.
                var angle = Vector3.Angle(transform.position, trooper.transform.position);
                if (angle < closestAngle)
                {
                    targetTrooper = trooper;
                    closestAngle = angle;
                }
            }
        }

        if (targetTrooper == null)
        {
            // Farms are re-picked every frame, skipping eaten-out ones whose hp is at or below
            // zero.
            FarmArea targetFarm = null;
            var closestAngle = float.MaxValue;
            for (var i = 0; i < FarmArea.list.Count; i++)
            {
                var farm = FarmArea.list[i];
                if (farm.hp <= 0) continue;
                var angle = Vector3.Angle(farm.transform.position, transform.position);
                if (angle < closestAngle)
                {
                    targetFarm = farm;
                    closestAngle = angle;
                }
            }

            if (targetFarm)
            {
                Debug.DrawLine(transform.position, targetFarm.transform.position);
                // Adds a unit vector from the current position toward a point rotated slightly
                // toward the target, which is the surface direction to it.
                currentHeading +=
                    (Vector3.RotateTowards(transform.position, targetFarm.transform.position, 0.01f, 0) -
                     transform.position).normalized;
            }
        }
        else
        {
            Debug.DrawLine(transform.position, targetTrooper.transform.position);
            currentHeading +=
                (Vector3.RotateTowards(transform.position, targetTrooper.transform.position, 0.01f, 0) -
                 transform.position).normalized;
        }

        #region Diverge

        for (var i = 0; i < list.Count; i++)
        {
            var target = list[i];

            if (this == target) continue;
            var distanceAngle = Vector3.Angle(transform.position, target.transform.position);
            // Positive only for emulks closer than 20 units of arc. The weight runs from 1 at zero
            // distance down to 0 at 20 units.
            distanceAngle = 20 * angleSpeed - distanceAngle;
            // Subtracts the raw offset vector, so the push grows with both the weight and the
            // world distance. For example, an emulk 10 units away contributes half of its offset.
            if (distanceAngle > 0)
                currentHeading -= (target.transform.position - transform.position) *
                                  Mathf.Clamp01(distanceAngle / (20 * angleSpeed));
        }

        #endregion

        // normalized returns zero for a zero vector, and the walk step checks for that through
        // magnitude.
        currentHeading = MathUtil.direction2Tangent(currentHeading, transform.position);
        targetDirection = currentHeading.normalized;

        #endregion

        #region Act

        {
            var tryEat = true;

            // Eating is checked only while no trooper is targeted. The first farm within range
            // wins and the loop stops.
            if (targetTrooper == null)
                for (var i = 0; i < FarmArea.list.Count; i++)
                {
                    var farm = FarmArea.list[i];
                    if (farm.hp <= 0) continue;
                    // Eat range is 1.2 times the farm radius converted to degrees. For example,
                    // radius 5 on a planet of radius 100 gives about 3.4 degrees.
                    var eatRange = farm.radius * 1.2f / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
                    if (Vector3.Angle(farm.transform.position, transform.position) < eatRange)
                    {
                        tryEat = false;
                        // Consumption is scaled by frame time, so eatSpeed is the fraction of crop
                        // eaten per second.
                        farm.eat(eatSpeed * Time.deltaTime);
                        var heading =
                            Vector3.RotateTowards(transform.position, farm.transform.position, 0.01f, 0) -
                            transform.position;
                        heading.Normalize();
                        // Turns toward the farm at up to rotateSpeed degrees per second without
                        // moving.
                        transform.rotation = Quaternion.RotateTowards(transform.rotation,
                            Quaternion.LookRotation(heading, transform.position), rotateSpeed * Time.deltaTime);
                        nextAction = Action.Eat;
                        break;
                    }
                }

            else
            {
                // hitRange, a surface distance, is converted to degrees the same way.
                var attackRange = hitRange / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
                if (Vector3.Angle(targetTrooper.transform.position, transform.position) < attackRange)
                {
                    tryEat = false;
                    var heading =
                        Vector3.RotateTowards(transform.position, targetTrooper.transform.position, 0.01f, 0) -
                        transform.position;
                    heading.Normalize();
                    transform.rotation = Quaternion.RotateTowards(transform.rotation,
                        Quaternion.LookRotation(heading, transform.position), rotateSpeed * Time.deltaTime);
                    nextAction = Action.Attack;
                }
            }

            if (nextAction == Action.Walk)
            {
                if (targetDirection.magnitude != 0)
                    transform.forward = Vector3.RotateTowards(transform.forward, targetDirection, Mathf.PI * Time.deltaTime, 0);
                var currentAngleSpeed = speed / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
                // Slows down when facing away. At 120 degrees off, the dot product is -0.5 and
                // speed is halved; facing directly backward gives zero.
                if (targetDirection.magnitude != 0 && Vector3.Dot(transform.forward, targetDirection) < 0)
                    currentAngleSpeed *= Vector3.Dot(transform.forward, targetDirection) + 1;
                // Rotating the position about the axis perpendicular to both it and forward moves
                // it along a great circle.
                var quaternion = Quaternion.AngleAxis(currentAngleSpeed * Time.deltaTime,
                    Vector3.Cross(transform.position, transform.forward));
                transform.position = quaternion * transform.position;
                // The two cross products remove the radial part of forward, leaving it tangent to
                // the surface at the new position.
                var lookat = Vector3.Cross(transform.forward, transform.position);
                lookat = Vector3.Cross(lookat, -transform.position);
                // Rebuilds the orientation with up along the surface normal, so the unit stays
                // upright as it travels.
                transform.rotation = Quaternion.LookRotation(lookat, transform.position);
            }
        }

        // Animations restart only when the action changes, so looping clips are not reset every
        // frame.
        if (action != nextAction)
        {
            if (nextAction == Action.Walk)
                animation.Play("running");
            else if (nextAction == Action.Attack)
                animation.Play("attacking");
            else if (nextAction == Action.Eat)
                animation.Play("eating");
            else if (nextAction == Action.Die) animation.Play("dying");
        }

        action = nextAction;
        #endregion
    }

    public void damage(DamageData damageData)
    {
        // Further hits on a dying emulk are ignored, so the kill records increase once.
        if (action == Action.Die) return;
        hp -= damageData.damage;

        if (hp <= 0)
        {
            TempData.current.crisisFixedRecord ++;
            action = Action.Die;
            animation.Play("dying");
            // Leaves the crisis set at once, while the body remains for the dying animation.
            GameController.unregisterCrisis(this);

            TempData.current.emuKillRecord ++;
        }

        // Every hit, the lethal one included, throws 4 feathers.
        emitFeather(4);
    }

    public void emitFeather(int num)
    {
        var egc = GameController.instance as EmuGameController;
        // feather
        for (var i = 0; i < num; i++)
        {
            var param = new ParticleSystem.EmitParams();
            var randDir = UnityEngine.Random.insideUnitSphere;
            // Feathers start in the upper hemisphere of the local frame and are then rotated into
            // world space, so they fly away from the ground.
            randDir.y=Mathf.Abs(randDir.y);
            randDir = transform.rotation * randDir;
            param.position = transform.position + transform.up * 4 + randDir * 14;
            param.rotation3D = UnityEngine.Random.rotation.eulerAngles;
            param.velocity = randDir * egc.feather.main.startSpeed.Evaluate(UnityEngine.Random.value);
            egc.feather.Emit(param, 1);
        }
    }

    public float getHealthRate()
    {
        return hp / hpMax;
    }

    public void onAttack()
    {
        // Does nothing when no trooper is targeted. The knockback direction is forward scaled by
        // bounce.
        if (targetTrooper == null) return;
        var dd = new DamageData();
        dd.damage = damagePerHit;
        dd.direction = transform.forward * bounce;
        dd.sender = this;
        targetTrooper.damage(dd);
    }

    public void onDie()
    {
        // Final cleanup: a 20-feather burst, then the score award and removal.
        emitFeather(20);
        GameController.instance.score += score;
        Destroy(gameObject);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Editor line showing the steering direction, 10 units long.
        Gizmos.DrawLine(transform.position, transform.position + targetDirection * 10);
    }
}
