/*
 * Spawns a batch of emus as children of this object through a coroutine, one every period seconds.
 * Each one faces the given direction with its up along the position vector and is scattered up to
 * 5 units across the surface. The static instance points at whichever EmuSystem was enabled last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmuSystem : MonoBehaviour
{
    public static EmuSystem instance;
    public EmuEntity emuSource;
    public ParticleSystem feather;

    void OnEnable()
    {
        instance = this;
    }

    public void emit(Vector3 position, Vector3 direction, int number = 1, float period = 0.5f)
    {
        StartCoroutine(doEmit(position, direction, number, period));
    }

    IEnumerator doEmit(Vector3 position, Vector3 direction, int number = 1, float period = 0.5f)
    {
        for (var i = 0; i < number; i++)
        {
            var clone = Instantiate(emuSource);
            clone.transform.parent = transform;
            clone.transform.position = position;
            clone.transform.rotation = Quaternion.LookRotation(direction, clone.transform.position);
            var rand = UnityEngine.Random.insideUnitCircle*5;
            clone.transform.position+=clone.transform.rotation*new Vector3(rand.x,0,rand.y);
            yield return new WaitForSeconds(period);
        }
    }
}
