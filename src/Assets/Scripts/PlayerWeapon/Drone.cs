/*
 * One drone that flies a curved path past a tapped point, drops a single missile toward that point
 * partway through and destroys itself when its duration ends. A static list of enabled drones lets
 * other code read each drone's normalized flight time, which the drone system uses for its flight
 * sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class Drone : MonoBehaviour
{
    public GameObject explosionSource;
    public float duration = 3, bombDuration = 0.8f;
    Vector3 startPosition, targetPosition, endPosition;
    float timer;
    [Range(0, 1)]
    public float shootTiming = 0.56f;
    bool didShoot;
    public DamageData damage;
    public float effectiveRadius = 10;

    public TinyMissile missileSource;

    public void init(Transform cameraTransform, Vector3 target) {
        startPosition = cameraTransform.TransformPoint(new Vector3(UnityEngine.Random.Range(-10f, 10f), -4, 0));
        targetPosition = target;
        // Exit point: the target direction rotated three quarters of the way along the
        // start-to-target rotation, placed 150 units from the origin.
        endPosition = Quaternion.Lerp(Quaternion.identity, Quaternion.FromToRotation(startPosition, target), 0.75f) * target.normalized * 150;
        transform.position = startPosition;
    }

    void OnEnable()
    {
        list.Add(this);
    }
    
    void OnDisable()
    {
        list.Remove(this);
    }

    void Update()
    {
        if (Time.timeScale == 0)
            return;
        timer += Time.deltaTime;
        var progress = Mathf.Clamp01(timer/duration);
        // Nested lerps form a quadratic Bézier with the target as control point, so the drone
        // bends toward the target rather than through it; at progress 0.5 it is at 0.25·start +
        // 0.5·target + 0.25·end.
        var pos = Vector3.Lerp( Vector3.Lerp(startPosition, targetPosition, progress), Vector3.Lerp(targetPosition, endPosition, progress), progress);
        transform.rotation = Quaternion.LookRotation(pos - transform.position, targetPosition);
        transform.position = pos;

        // Fires once, on the first frame past shootTiming; with the defaults that is 0.56 × 3 s ≈
        // 1.68 s. The missile gets the drone–target midpoint as its middle point.
        if (progress > shootTiming && !didShoot) {
            didShoot = true;

            var missile = Instantiate(missileSource);
            missile.init(transform.position, (transform.position + targetPosition)/2, targetPosition, bombDuration);
            missile.damage = damage;
        }

        if (timer > duration)
            Destroy(gameObject);
    }

    public static List<Drone> list = new List<Drone>();

    public float getNormalizedTime()
    {
        return timer/duration;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(startPosition, 2);
        Gizmos.DrawWireSphere(targetPosition, 4);
        Gizmos.DrawWireSphere(endPosition, 2);
    }
}
