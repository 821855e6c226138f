/*
 * A taco projectile fired by MexicanCannon. shootTo stores the aim point, randomises its spin and
 * arc height, and starts doShoot. doShoot waits for the inherited throw to land, then damages
 * every IHittable within range and removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MexicanCannonTaco : Projectile
{
    [System.NonSerialized]
    public Ally target;
    [System.NonSerialized]
    public Vector3 targetPosition;

    public float range = 5;

    public AudioClip hitSFX;
    public GameObject hitVFX;

    Vector3 targetPos;

    public DamageData damage;
    public ParticleSystem particle;

    public MexicanCannon sender;

    public void shootTo(Vector3 targetPos, Ally target)
    {
        this.targetPos = targetPos;
        this.target = target;
        transform.rotation = Random.rotation;

        // Arc height varies by ±10% per shot.
        throwHeight *= UnityEngine.Random.Range(0.9f, 1.1f);

        StartCoroutine("doShoot");
    }

    IEnumerator doShoot()
    {
        yield return StartCoroutine(doThrow(targetPos));

        particle.Stop();

        // The trail particle is detached and destroyed only after its longest start lifetime, so
        // particles already emitted can finish after the taco is gone.
        particle.transform.parent = null;
        Destroy(particle.gameObject, Mathf.Max(particle.main.startLifetime.constant, particle.main.startLifetime.constantMax));

        MusicSoundController.playSound(hitSFX);

        var wallController = GameController.getInstance<WallGameController>();
        var list = Physics.OverlapSphere(transform.position, range);
        // A hittable with several colliders in the sphere is damaged only once.
        var allies = new HashSet<IHittable>();
        for (int i = 0; i < list.Length; i++)
        {
            var collider = list[i];

            var ally = collider.GetComponentInParent(typeof(IHittable)) as IHittable;

            if (ally != null && allies.Add(ally))
            {
                // When a WallGameController is active and the hit object is its own side, the
                // damage goes straight to changeHealth instead of IHittable.damage.
                if (wallController && wallController.us.gameObject == ((MonoBehaviour)ally).gameObject)
                {
                    GameController.getInstance<WallGameController>().changeHealth(-damage.damage);
                }
                else
                {
                    // Each target gets its own copy of the damage, with this taco set as sender.
                    var newdamage = damage.clone();
                    newdamage.sender = this;
                    ally.damage(newdamage);
                }
            }
        }

        var newobject = Instantiate(hitVFX);
        newobject.transform.position = transform.position;
        // The impact effect faces outward from the world origin.
        newobject.transform.forward = transform.position;

        Destroy(this.gameObject);
    }
}
