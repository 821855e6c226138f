/*
 * An emu that walks across the planet and eats farms. updateAI sets targetDirection and action:
 * the emu is pushed away from recent kill spots, other emus and Emulk, and pulled toward the
 * nearest farm with hp left. Update then moves or animates from those two fields, and damage
 * scores the kill and emits feathers. It is listed and registered as a crisis while enabled.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class EmuEntity : MonoBehaviour, IHittable {

    public static List<EmuEntity> list = new List<EmuEntity>();

    public enum Action
    {
        Walk,
        Eat
    }

    public float hpMax = 3;

    public Transform entity;

    public float speed = 10;

    public float rotateSpeed = 180;

    public float eatSpeed = 0.01f;

    public int score = 10;

    [System.NonSerialized]
    public Action action;

    [System.NonSerialized]
    public Vector3 targetDirection;

    float hp;

    Vector3 cachePos;

    private void OnEnable()
    {
        list.Add(this);

        GameController.registerCrisis(this);
    }

    private void OnDisable()
    {
        list.Remove(this);

        GameController.unregisterCrisis(this);
    }

    private void Start()
    {
        hp = hpMax;

        cachePos = entity.localPosition;
    }

    public void updateAI()
    {
        var entities = list;

        bool eating = false;

        // Degrees of arc per world unit on the planet's surface; for radius 100 the circumference
        // is about 628.3, so one unit is about 0.573 degrees.
        float unitAngle = 1 / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;


        Vector3 direction = transform.forward;

        var kills = (GameController.instance as EmuGameController).kills;
        for (int i = 0; i < kills.Count; i++)
        {
            EmuGameController.KillMemory kill = kills[i];
            float angle = Vector3.Angle(transform.position, kill.position);
            // Kill spots within 40 units of arc repel; the weight grows toward 0.8 at zero
            // distance, since (40 - 0) / 50 = 0.8.
            angle = 40 * unitAngle - angle;
            if (angle > 0)
            {
                direction -= (kill.position - transform.position) * Mathf.Clamp01(angle / (50 * unitAngle));
                // eating set here means a kill is near, which later skips the farm check so the
                // emu keeps walking instead of eating.
                eating = true;
            }
        }

        FarmArea minFarm = null;
        float minDistance = float.MaxValue;
        // Picks the farm with the smallest angle from this emu, ignoring farms with no hp left.
        for (int i = 0; i < FarmArea.list.Count; i++)
        {
            var farm = FarmArea.list[i];
            if (farm.hp <= 0)
            {
                continue;
            }
            float an = Vector3.Angle(farm.transform.position, transform.position);
            if (an < minDistance)
            {
                minFarm = farm;
                minDistance = an;
            }
        }

        if (minFarm)
        {
            Debug.DrawLine(transform.position, minFarm.transform.position);
            // A 0.01-radian RotateTowards step from this position toward the farm, minus the
            // position, gives a unit pull roughly along the surface.
            direction += (Vector3.RotateTowards(transform.position, minFarm.transform.position, 0.01f, 0) - transform.position).normalized;
        }

        for (int i = 0; i < entities.Count; i++)
        {
            EmuEntity entity = entities[i];
            if (this == entity)
            {
                continue;
            }
            float angle = Vector3.Angle(transform.position, entity.transform.position);
            // Other emus within 10 units of arc, and Emulk within 20 below, push back with a
            // weight up to 1 at zero distance.
            angle = 10 * unitAngle - angle;
            if (angle > 0)
            {
                direction -= (entity.transform.position - transform.position) * Mathf.Clamp01(angle / (10 * unitAngle));
            }
        }

        for (int i = 0; i < Emulk.list.Count; i++)
        {
            Emulk entity = Emulk.list[i];
            if (this == entity)
            {
                continue;
            }
            float angle = Vector3.Angle(transform.position, entity.transform.position);
            angle = (20) * unitAngle - angle;
            if (angle > 0)
            {
                direction -= (entity.transform.position - transform.position) * Mathf.Clamp01(angle / (20 * unitAngle));
            }
        }

        direction = MathUtil.direction2Tangent(direction, transform.position);
        targetDirection = direction.normalized;

        bool walk = true;
        if (!eating)
        {
            for (int i = 0; i < FarmArea.list.Count; i++)
            {
                var farm = FarmArea.list[i];
                if(farm.hp <= 0)
                {
                    continue;
                }
                // Eating range is 1.2 farm radii in degrees of arc; the break limits an emu to one
                // farm per call.
                float areaAngle = farm.radius * 1.2f / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;
                if (Vector3.Angle(farm.transform.position, transform.position) < areaAngle)
                {
                    walk = false;
                    farm.eat(eatSpeed * Time.deltaTime);

                    Vector3 direTargetRotation = (Vector3.RotateTowards(transform.position, farm.transform.position, 0.01f, 0) - transform.position).normalized;
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direTargetRotation, transform.position), rotateSpeed * Time.deltaTime);

                    break;
                }
            }
        }

        action = walk ? Action.Walk : Action.Eat;
    }

    private void Update()
    {
        //Action Check
        if (action == Action.Walk)
        {
            if(targetDirection.magnitude != 0)
            {
                transform.forward = Vector3.RotateTowards(transform.forward, targetDirection, Mathf.PI * Time.deltaTime, 0);
            }
            float speed = this.speed / (GameController.instance.planet.radius * 2 * Mathf.PI) * 360;

            if (targetDirection.magnitude != 0)
            {
                if (Vector3.Dot(transform.forward, targetDirection) < 0)
                {
                    // When the target is more than 90 degrees behind, speed scales by dot + 1: a
                    // dot of -0.5 halves it, and -1 stops movement.
                    speed *= Vector3.Dot(transform.forward, targetDirection) + 1;
                }
            }

            // Rotating the position about the axis perpendicular to position and forward moves the
            // emu along a great circle at a fixed distance from the center.
            Quaternion rotation = Quaternion.AngleAxis(speed * Time.deltaTime, Vector3.Cross(transform.position, transform.forward));

            transform.position = rotation * transform.position;

            Vector3 cross = Vector3.Cross(transform.forward, transform.position);
            cross = Vector3.Cross(cross, -transform.position);
            // The two cross products give forward's component in the tangent plane, so the emu
            // stays upright with up along its position.
            transform.rotation = Quaternion.LookRotation(cross, transform.position);

            // The rounded fraction is 0 or 1, so the body hops between its rest position and 4
            // units up, five times per second.
            entity.transform.localPosition = cachePos + new Vector3(0, Mathf.Round(Time.time * 5 % 1) * 4, 0);
        }
        else
        {
            // While eating the body tilts in a sawtooth from 0 to 20 degrees, five times per
            // second.
            entity.transform.localEulerAngles = new Vector3(((Time.time * 5) % 1) * 20, 0, 0);
        }

    }

    public void damage(DamageData damageData)
    {
        // A dead emu ignores hits, so a kill counts once; before Start sets hp, hits are ignored
        // too.
        if (hp <= 0) return;
        int dropAmount = 2;

        hp -= damageData.damage;
        if (hp <= 0)
        {
            TempData.current.crisisFixedRecord++;
            dropAmount += 5;
            Destroy(gameObject);

            GameController.instance.score += score;

            (GameController.instance as EmuGameController).recordDie(transform.position);

            TempData.current.emuKillRecord ++;
        }


        var particle = (GameController.instance as EmuGameController).feather;
        for (int i = 0; i < dropAmount; i++)
        {
            var p = new ParticleSystem.EmitParams();
            // Feathers fly outward over the emu's upper half, starting 4 units up and 8 out, or 12
            // on death.
            var dir2 = Random.insideUnitSphere;
            dir2.y = Mathf.Abs(dir2.y);
            dir2 = transform.rotation * dir2;
            p.position = transform.position + transform.up * 4 + dir2 * ((hp <= 0) ? 12 : 8);
            p.rotation3D = Random.rotation.eulerAngles;
            p.velocity = dir2 * particle.main.startSpeed.Evaluate(Random.value);
            particle.Emit(p, 1);
        }
    }

    public float getHealthRate()
    {
        return hp / hpMax;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position, transform.position + targetDirection * 10);
    }
}
