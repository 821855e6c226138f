/*
 * Animates a mushroom cloud top. It rises at riseSpeed, and each frame every particle rolls around
 * a ring of the given radius, giving a curling swirl.
 */
using UnityEngine;

public class NuclearExplosion : MonoBehaviour
{
	public ParticleSystem mushroomTop;
	public float riseSpeed = 2;
	public float radius = 18;
	public float spinSpeed = 120;

	private void Update()
	{
		mushroomTop.transform.localPosition +=
			new Vector3(0, riseSpeed * Time.deltaTime, 0);

		var n = mushroomTop.particleCount;
		var particles = new ParticleSystem.Particle[n];
		mushroomTop.GetParticles(particles);

		for (int i = 0; i < n; i++)
		{
			var p = particles[i];
			var normal = p.position;
			normal.z = 0;
			// to2D turns up onto the particle's direction in the XY plane. Undoing it puts that
			// direction along local +Y.
			var to2D = Quaternion.FromToRotation(Vector3.up, normal);
			var localSpaceP = Quaternion.Inverse(to2D) * p.position;
			localSpaceP.y -= radius;
			// The particle turns about a centre radius units out along that direction, by
			// spinSpeed times deltaTime degrees. At 120 and 60 frames per second, that is 2
			// degrees a frame.
			localSpaceP = Quaternion.Euler(-spinSpeed * Time.deltaTime, 0, 0) * localSpaceP;
			localSpaceP.y += radius;
			p.position = to2D * localSpaceP;
			particles[i] = p;
		}
		mushroomTop.SetParticles(particles, n);
	}
}
