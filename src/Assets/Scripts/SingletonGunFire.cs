/*
 * Emits one particle from a shared particle system, moving along the given normal jittered by up
 * to randomAngle degrees per axis, at 20 to 40 units per second.
 */
using UnityEngine;

public class SingletonGunFire : PrefabSingleton<SingletonGunFire>
{
    public ParticleSystem particle;

    public void Emit(Vector3 position, Vector3 normal, float randomAngle)
    {
        var ep = new ParticleSystem.EmitParams();
        ep.position = position;
        Quaternion orientation = Quaternion.Euler(Random.Range(-randomAngle, randomAngle), Random.Range(-randomAngle, randomAngle), Random.Range(-randomAngle, randomAngle)) * Quaternion.LookRotation(-normal);
        ep.rotation3D = orientation.eulerAngles;
        ep.velocity = orientation * -Vector3.forward * Random.Range(8f, 16f) / .4f;

        particle.Emit(ep, 1);
    }
}
