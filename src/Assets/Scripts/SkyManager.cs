/*
 * Emits a fixed set of star particles once and freezes them. Each frame it measures how far a sky
 * direction, taken from the camera rotation and sunSkyAngle, is from world up, and uses that to
 * drive the background shader and fade the stars in or out.
 */
using UnityEngine;

public class SkyManager : MonoBehaviour
{
    public Renderer background;
    public Vector3 sunSkyAngle;
    public ParticleSystem starSystem;
    public ParticleSystem.Particle[] stars;
    private Matrix4x4[] starList;

    public AnimationCurve starAppearCurve;

    Material material;

    // Use this for initialization
    void Start()
    {
        starList = new Matrix4x4[starSystem.maxParticles];
        float radius = starSystem.shape.radius;
        ParticleSystem.MinMaxCurve particleSize = starSystem.main.startSize;
        material = starSystem.GetComponent<ParticleSystemRenderer>().material;

        // Emitting all particles at once, copying them into stars and stopping the system keeps
        // one star layout that can be restored on reactivation.
        starSystem.Emit(starSystem.maxParticles);
        stars = new ParticleSystem.Particle[starSystem.maxParticles];
        starSystem.GetParticles(stars);
        starSystem.Stop();
    }

    // Update is called once per frame
    void Update()
    {
        var dir = Camera.main.transform.rotation * Quaternion.Euler(sunSkyAngle) * Vector3.up;
        // Normalised to 0..1: 0 when dir points straight up, 0.5 at the horizon, 1 straight down.
        float angle = Vector3.Angle(Vector3.up, dir) / 180;
        background.sharedMaterial.SetFloat("_Pointer", angle);
        Color colour = new Color(starSystem.startColor.r, starSystem.startColor.g, starSystem.startColor.b, starAppearCurve.Evaluate(angle));

        // Stars turn on with their saved particles reloaded once the curve gives any alpha, and
        // turn off only when it is exactly zero.
        if (colour.a > 0 && starSystem.gameObject.activeSelf == false)
        {
            starSystem.gameObject.SetActive(true);
            starSystem.SetParticles(stars, starSystem.maxParticles);
        }
        else if (colour.a == 0 && starSystem.gameObject.activeSelf)
        {
            starSystem.gameObject.SetActive(false);
        }

        // The tint is halved, so curve alpha 1 gives tint alpha 0.5.
        material.SetColor("_TintColor", colour * 0.5f);
    }
}
