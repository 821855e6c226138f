/*
 * A crop field: a disc of up to max plants laid out on the planet surface, drawn either with GPU
 * instancing or as frozen particles. Emulks find fields through the static list and lower hp by
 * eating. Each LateUpdate shows a number of plants proportional to hp, so the field visibly
 * shrinks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FarmArea : MonoBehaviour
{
    public static List<FarmArea> list=new List<FarmArea>();
    public float radius=5;
    public int max=100;
    public Mesh mesh;
    public Material material;
    /// <summary>
    /// Per-plant transforms, filled only on the instancing path.
    /// </summary>
    private Matrix4x4[] matrixList;

    public bool tryInstancing;
    public ParticleSystem particleSystem;
    /// <summary>
    /// Per-plant particles, filled only on the particle path.
    /// </summary>
    private ParticleSystem.Particle[] particleList;

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    [Range(0,1)]
    [Header("DEV")]
    public float hp=1;
    void Start()
    {
        // Snaps the field onto the planet surface, so the angular maths below matches the planet
        // radius.
        transform.position = transform.position.normalized * GameController.instance.planet.radius; //just in case I get lazy
        var q = Quaternion.FromToRotation(Vector3.up, transform.position);
        // Angular radius of the disc in degrees for the surface distance given by radius.
        var width = 360 * radius / (transform.position.magnitude * 2 * Mathf.PI);
        var newCenter = new Vector3(0, transform.position.magnitude, 0);
        if (tryInstancing && SystemInfo.supportsInstancing)
        {
            matrixList=new Matrix4x4[max];
            for (var i = 0; i < max; i++)
            {
                // Plant i sits at sqrt(sin(i/max·π/2)) of the angular radius, with a random
                // bearing. Plant 0 is at the centre, and with max 100, plant 50 lands about 84% of
                // the way to the edge.
                var per = Mathf.Sin((float) i / max * Mathf.PI / 2);
                var rotation = Quaternion.Euler(Mathf.Sqrt(per) * width, UnityEngine.Random.value * 360, 0);
                rotation = q * rotation;
                matrixList[i] =
                    Matrix4x4.TRS(rotation * newCenter, rotation,Vector3.one*UnityEngine.Random.Range(0.5f,1f));
            }

            // Deactivating the particle object is what sends LateUpdate down the instanced branch.
            particleSystem.gameObject.SetActive(false);
        }
        else
        {
            particleList=new ParticleSystem.Particle[max];
            particleSystem.maxParticles = max;
            for (var i = 0; i < max; i++)
            {
                var per = Mathf.Sin((float) i / max * Mathf.PI / 2);
                var rotation = Quaternion.Euler(Mathf.Sqrt(per) * width, UnityEngine.Random.value * 360, 0);
                rotation = q * rotation;
                var param = new ParticleSystem.Particle();
                param.remainingLifetime = -1;
                param.startLifetime = -1;
                param.startColor = Color.white;
                param.startSize = UnityEngine.Random.Range(0.5f,1f);
                param.position = rotation * newCenter;
                param.rotation3D = rotation.eulerAngles;
                particleList[i] = param;
            }

            particleSystem.SetParticles(particleList, max);
        }
    }

    public void eat(float value)
    {
        // hp is not clamped and can go below zero; emulks skip farms whose hp is at or below zero.
        hp-=value;
    }

    private void LateUpdate()
    {
        if (particleSystem.gameObject.activeSelf)
        {
            // Shows the first round(hp·max) plants, so hp 0.5 with max 100 keeps 50. Lower indices
            // lie nearer the centre, so eating removes plants from the rim inward.
            particleSystem.SetParticles(particleList, Mathf.RoundToInt(hp *  max));
        }
        else
        {
            var bounds = new Bounds(transform.position,
                Vector3.one * (radius));
            var v = Mathf.RoundToInt(hp * max);
            // Skips the draw call once no plants remain.
            if (v > 0)
                Graphics.DrawMeshInstanced(mesh, 0, material, matrixList, v, null,
                    UnityEngine.Rendering.ShadowCastingMode.Off, false, gameObject.layer);
        }
    }

    void OnDrawGizmos()
    {
        var q = Quaternion.FromToRotation(Vector3.up, transform.position);
        var n = 12;
        // Avoids dividing by a zero distance when the object sits at the origin.
        if (transform.position.magnitude == 0) return;
        var q2 = Quaternion.Euler(360 * radius / (transform.position.magnitude * 2 * Mathf.PI), 0, 0);
        for (var i = 0; i < n; i++)
        {
            var p = q * Quaternion.Euler(0, 360f * i / n, 0) * q2 *
                    new Vector3(0, transform.position.magnitude, 0);
            var p1 = q * Quaternion.Euler(0, 360f * (i + 1) / n, 0) * q2 *
                     new Vector3(0, transform.position.magnitude, 0);
            Gizmos.DrawLine(p, p1);
        }
    }
}
