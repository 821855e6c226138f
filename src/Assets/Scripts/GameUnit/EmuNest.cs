/*
 * Spawns emus and emulks on a ring around this nest on the planet surface. When its lifespan runs
 * out it releases a final batch and removes itself. While enabled it counts as a crisis and shows
 * a health bar. Damage can destroy it early, which adds score and sprays feathers through the game
 * controller's feather particle system. Emulk spawns draw on the shared
 * EmuGameController.emulkReady counter.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class EmuNest : MonoBehaviour, IHittable
{
    public float hpMax = 100;
    /// <summary>
    /// Zero until Start copies hpMax, so getHealthRate reads 0 before the first frame.
    /// </summary>
    private float hp;
    /// <summary>
    /// Arc distance over the planet surface from the nest centre to the spawn ring, not a
    /// straight-line distance.
    /// </summary>
    public float radius = 20;
    public int score=10;

    #region Spawn

    public EmuEntity emuSource;
    public Emulk emulkSource;
    public float spawnPeriodStart = 5f;
    public float spawnPeriodEnd = 2.5f;
    private float timer;
    public float lifespan = 60;
    public int spawnWhenEnd = 3;
    #endregion
    private void OnEnable()
    {
        GameController.registerCrisis(this);
        GameController.instance.setHealthUI(transform, 16, false);
        transform.localScale = Vector3.zero;
        // Grows in from zero scale over one second with an overshooting ease.
        transform.DOScale(1,1f).SetEase(Ease.OutBack);

    }

    void OnDisable()
    {
        GameController.unregisterCrisis(this);
    }

    void Start()
    {
        hp = hpMax;
    }

    void Update()
    {
        timer += Time.deltaTime;
        var egc = GameController.instance as EmuGameController;
        // The spawn interval shrinks from spawnPeriodStart toward spawnPeriodEnd as the learning
        // curve rises. Mathf.Lerp clamps the factor, so with 5 and 2.5 a curve value of 0.4 gives
        // a 4 second interval.
        if (timer > Mathf.Lerp(spawnPeriodStart,spawnPeriodEnd,EmuGameController.getLearningCurve()))
        {
            timer = 0;
            // While emulks are available, each spawn has a 50% chance of taking one from the
            // shared pool.
            if (egc.emulkReady > 0&&UnityEngine.Random.value>0.5f)
            {
                egc.emulkReady--;
                spawnEmu(true);
            }
            else
            {
                spawnEmu();
            }
        }

        lifespan -= Time.deltaTime;
        if (lifespan < 0)
        {
            // The final burst takes emulks without a coin flip until the pool is empty, then falls
            // back to emus.
            for (int i = 0; i < spawnWhenEnd; i++)
            {
                if (egc.emulkReady > 0)
                {
                    egc.emulkReady--;
                    spawnEmu(true);
                }
                else
                {
                    spawnEmu();
                }
            }
            Destroy(gameObject);
        }
    }

    public void spawnEmu(bool isEmulk=false)
    {
        // Caps the population by the EmuEntity count, and emulk spawns are blocked by that same
        // count.
        if (EmuEntity.list.Count > 128) return;
        var q = Quaternion.FromToRotation(Vector3.up, transform.position);
        // Converts the arc radius into degrees of tilt. With a planet radius of 100 the
        // circumference is about 628, so a radius of 20 tilts about 11.5 degrees.
        var q2 = Quaternion.Euler(360 * radius / (GameController.instance.planet.radius * 2 * Mathf.PI), 0, 0);
        var rand = UnityEngine.Random.Range(0, 360f);
        // q turns the planet's up axis onto the nest, the random yaw picks a bearing on the ring,
        // and q2 tilts out to the ring's arc distance.
        var p = q * Quaternion.Euler(0, rand, 0) * q2 * new Vector3(0, GameController.instance.planet.radius, 0);
        // A point 99% of the way out on the same spoke, so p minus p1 points away from the nest
        // along the surface.
        var p1 = q * Quaternion.Euler(0, rand, 0) * Quaternion.Lerp(Quaternion.identity,q2,0.99f) * new Vector3(0, GameController.instance.planet.radius, 0);
        var heading = (p - p1).normalized;
        GameObject emu;
        if (isEmulk)
        {
            var clone = Instantiate(emulkSource);
            emu =clone.gameObject;
        }
        else
        {
            var clone = Instantiate(emuSource);
            emu = clone.gameObject;
        }
        emu.transform.position = p;
        // Faces the new unit outward from the nest, with its up along the surface normal.
        emu.transform.rotation = Quaternion.LookRotation(heading, emu.transform.position);
        var randXZ = UnityEngine.Random.insideUnitCircle*5;
        // Scatters it up to 5 units within its tangent plane so that spawns do not stack on one
        // point.
        emu.transform.position+=emu.transform.rotation*new Vector3(randXZ.x,0,randXZ.y);
    }
    
    /// <summary>
    /// Draws the spawn ring in the editor as 12 chords, using the same rotations as spawnEmu.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        var q = Quaternion.FromToRotation(Vector3.up, transform.position);
        int n=12;
        var q2 = Quaternion.Euler(360 * radius / (GameController.instance.planet.radius * 2 * Mathf.PI), 0, 0);
        for (var i = 0; i < n; i++)
        {
            var p = q * Quaternion.Euler(0, 360f * i / n, 0) * q2 *
                    new Vector3(0, GameController.instance.planet.radius, 0);
            var p1 = q * Quaternion.Euler(0, 360f * (i + 1) / n, 0) *  q2 * new Vector3(0, GameController.instance.planet.radius, 0);
            Gizmos.DrawLine(p,p1);
        }
    }

    public void damage(DamageData damageData)
    {
        // Hits after death are ignored, so the kill reward is paid once.
        if (hp <= 0) return;
        var num = 2;
        hp -= damageData.damage;
        if (hp <= 0)
        {
            TempData.current.crisisFixedRecord ++;
            // A kill sprays 10 feathers over a wider 12-unit shell, instead of 2 feathers over 8
            // units.
            num = 8 + 2;
            // Destroy takes effect at the end of the frame, so the feather burst below still reads
            // this transform.
            Destroy(gameObject);
            GameController.instance.score += score;
        }
        
        var egc = GameController.instance as EmuGameController;
        // feather
        for (var i = 0; i < num; i++)
        {
            var param = new ParticleSystem.EmitParams();
            var randDir = UnityEngine.Random.insideUnitSphere;
            // Folding y keeps feathers in the upper hemisphere, away from the ground once they are
            // rotated into the nest's frame.
            randDir.y=Mathf.Abs(randDir.y);
            randDir = transform.rotation * randDir;
            param.position = transform.position + transform.up * 4 + randDir * (hp <= 0 ? 12 : 8);
            param.rotation3D = UnityEngine.Random.rotation.eulerAngles;
            // Speed is the feather system's start-speed curve sampled at a random point.
            param.velocity = randDir * egc.feather.main.startSpeed.Evaluate(UnityEngine.Random.value);
            egc.feather.Emit(param, 1);
        }
    }

    public float getHealthRate()
    {
        return hp / hpMax;
    }
}
