/*
 * A hazard that fades in on the planet's surface, wanders across it along a noise-driven heading
 * and damages every CountryBall within attackRadius each frame. Its health lives in a child
 * RepulsiveObject, and hits are routed there. When that hp reaches zero, it unregisters, fades out
 * over four seconds and destroys itself. Tweens use this object as their target, so the death fade
 * can kill the intro fade.
 */
using UnityEngine;
using DG.Tweening;

public class Cyclone : MonoBehaviour, IHittable
{
    public float attackRadius = 25;
    public float blowStrength = 2f;

    public Renderer centerArea;
    public Renderer edgeArea;
    Material centerAreaMaterial;
    Material edgeAreaMaterial;

    public float speed = 20;
    public float rotate = 10;
    public float randomMultiply = 0.1f;
    public float bounce = 4;

    float angle = 0;
    bool dead = false;

    public ShadowObject shadow;
    float shadowCache;

    public DamageData damageData;

    void Start()
    {
        GameController.instance.setHealthUI(transform, 30f, false);
        GameController.registerCrisis(this);

        shadowCache = shadow.size;
        shadow.size = 0;

        // Reading .material gives this renderer its own material instances, so animating _Cutoff
        // and texture offsets affects only this cyclone; OnDestroy frees them.
        centerAreaMaterial = centerArea.material;
        edgeAreaMaterial = edgeArea.material;

        centerArea.sharedMaterial = centerAreaMaterial;
        edgeArea.sharedMaterial = edgeAreaMaterial;

        // The extra 90 degrees about X turns local up toward the direction from the planet centre,
        // which Update relies on when it places the object at transform.up * radius.
        transform.rotation = Quaternion.LookRotation(transform.position) * Quaternion.Euler(90, 0, 0);
        transform.position = transform.position.normalized * GameController.instance.planet.radius;

        centerAreaMaterial.SetFloat("_Cutoff", 0f);
        edgeAreaMaterial.SetFloat("_Cutoff", 0f);

        // p runs from 1 to 0 over 2 seconds, growing the shadow from zero to its cached size while
        // lowering _Cutoff.
        float p = 1;
        DOTween.To(() => { return p; }, value => {
            p = value;

            shadow.size = shadowCache * (1 - p);

            centerAreaMaterial.SetFloat("_Cutoff", p);
            edgeAreaMaterial.SetFloat("_Cutoff", p);
        }, 0f, 2f).SetTarget(this);
    }

    void Update()
    {
        centerAreaMaterial.mainTextureOffset = new Vector2(centerAreaMaterial.mainTextureOffset.x - Time.deltaTime * 0.3f, 0);
        edgeAreaMaterial.mainTextureOffset = new Vector2(edgeAreaMaterial.mainTextureOffset.x - Time.deltaTime * 0.2f, 0);

        if (!dead)
        {
            // Converts linear speed into degrees per second; with radius 50 the circumference is
            // about 314.16, so speed 20 gives about 22.9 degrees.
            float ang = speed / (GameController.instance.planet.radius * Mathf.PI * 2f) * 360f;
            // Sampling noise at the instance ID makes each cyclone's heading drift smoothly and
            // differently from the others.
            float ang2 = Mathf.PerlinNoise(gameObject.GetInstanceID(), Time.time * randomMultiply) * Mathf.PI * 2;
            var v = new Vector2(Mathf.Sin(ang2), Mathf.Cos(ang2)) * ang * Time.deltaTime;

            transform.rotation = transform.rotation * Quaternion.Euler(v.x, 0, v.y);
            // Re-deriving the position from up keeps the cyclone on the sphere after the tilt.
            transform.position = transform.up * GameController.instance.planet.radius;

            foreach (var item in CountryBall.list)
            {
                if (Vector3.Distance(item.transform.position, transform.position) < attackRadius)
                {
                    var v3 = item.transform.position - transform.position;

                    var d = damageData.clone();
                    d.sender = this;
                    // Pushes the ball directly away from the cyclone, with length equal to bounce.
                    d.direction = (item.transform.position - transform.position).normalized * bounce;
                    item.damage(d);
                }
            }
        }
    }

    public virtual void damage(DamageData damageData)
    {
        if (dead) return;

        var flow = GetComponentInChildren<RepulsiveObject>();

        flow.damage(damageData.damage);

        FlashEffect.create(centerArea.gameObject, 0.5f);

        if (flow.hp <= 0)
        {
            GameController.unregisterCrisis(this);

            dead = true;

            float p = 0;
            // Stops the intro fade so it cannot overwrite _Cutoff during the fade-out.
            DOTween.Kill(this);
            DOTween.To(() => { return p; }, value => {
                p = value;

                shadow.size = shadowCache * (1 - p);

                centerAreaMaterial.SetFloat("_Cutoff", p);
                edgeAreaMaterial.SetFloat("_Cutoff", p);
            }, 1f, 4).SetTarget(this).OnComplete(() => {
                Destroy(gameObject);
            });
        }
    }

    public float getHealthRate()
    {
        var flow = GetComponentInChildren<RepulsiveObject>();

        if (flow == null)
            return 0f;

        // For example, hp 15 against data.hp 30 gives 0.5.
        return flow.hp / flow.data.hp;
    }

    void OnDestroy()
    {
        // Runs on any destruction, including ones not reached through the death fade.
        GameController.unregisterCrisis(this);
        Destroy(centerAreaMaterial);
        Destroy(edgeAreaMaterial);
    }
}
