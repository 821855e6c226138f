/*
 * Flashes an object by appending a translucent tinted material to its renderer, fading it out over
 * lifespan seconds and then removing it. create reuses an existing effect on the target,
 * restarting it, or adds a new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlashEffect : MonoBehaviour
{
    Renderer renderer;
    Material material;

    public float lifespan;
    public float life;

    static public FlashEffect create(GameObject target, float lifespan)
    {
        var effect = target.GetComponent<FlashEffect>();
        // A reused effect has already run Start, so life is reset here; a new one copies lifespan
        // into life in Start.
        if (effect)
            effect.life = lifespan;
        else
            effect = target.AddComponent<FlashEffect>();
        effect.lifespan = lifespan;
        return effect;
    }
    // Use this for initialization
    void Start()
    {
        life = lifespan;
        CountryBallBase cb = GetComponent<CountryBallBase>();
        if (cb)
        {
            // A CountryBallBase's own renderer takes priority over any child renderer.
            renderer = cb.renderer;
        }
        else
        {
            renderer = GetComponentInChildren<Renderer>();
        }
        if (renderer == null)
        {
            // Destroy is deferred to the end of the frame, so the material below is still created
            // and then freed in OnDestroy.
            Destroy(this);
        }
        material = new Material(Shader.Find("Particles/Alpha Blended"));
    }

    // Update is called once per frame
    void Update()
    {
        life -= Time.deltaTime;
        if (!renderer || life < 0)
        {
            Destroy(this);
            return;
        }
        // Alpha falls linearly from 0.5 to 0; lifespan 2 with life 0.5 gives 0.125.
        material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f * life / lifespan));

        List<Material> materials = new List<Material>();
        materials.AddRange(renderer.sharedMaterials);
        int count = 0;
        for (int i = 0; i < materials.Count; i++)
            if (materials[i] == material)
                count += 1;
        // Adds only as many copies as needed to reach one, so repeated frames never stack the
        // material.
        for (int i = 0, n = 1; i < n - count; i++)
            materials.Add(this.material);
        renderer.sharedMaterials = materials.ToArray();
    }

    void OnDestroy()
    {
        if (renderer)
        {
            List<Material> materials = new List<Material>(renderer.sharedMaterials);
            // Removes the single copy Update keeps on the renderer.
            materials.Remove(material);
            renderer.sharedMaterials = materials.ToArray();
        }
        Destroy(material);
    }
}
