/*
 * Shows the fire object for duration seconds on each shoot call, restarting the timer if a flash
 * is already running.
 */
using System.Collections;
using UnityEngine;

public class GunFire : MonoBehaviour
{
	public GameObject fire;
	public float duration = 0.1f;
	Coroutine current;

	public void shoot()
	{
		if (current != null)
			StopCoroutine("doFire");
		current = StartCoroutine("doFire");
	}

	IEnumerator doFire()
	{
		fire.SetActive(true);
		yield return new WaitForSeconds(duration);
		fire.SetActive(false);
	}
}
