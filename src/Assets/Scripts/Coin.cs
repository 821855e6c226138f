/*
 * A pickup that sits in a static list while enabled and scales to zero over one second, then is
 * destroyed, once lifespan runs out. Damage without a sender adds coinEarn to the coin record once
 * and destroys it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Coin : MonoBehaviour, IHittable {

    public static List<Coin> list = new List<Coin>();

    public GameObject hitEffect;
    public float lifespan = 10;

    public int coinEarn = 1;

    bool isGotten;

    private void OnEnable()
    {
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    void Update()
    {
        // Once lifespan crosses zero this check fails, so the shrink tween starts only once.
        if (lifespan > 0)
        {
            lifespan -= Time.deltaTime;
            if (lifespan <= 0)
            {
                transform.DOScale(0, 1).OnComplete(() => { 

                    Destroy(gameObject);

                });
            }
        }
    }

    public void damage(DamageData damageData)
    {
        if (damageData.sender != null)
        {
            return;
        }
        if (!isGotten)
        {
            TempData.current.coinRecord += coinEarn;
            isGotten = true;

            Instantiate(hitEffect, transform.position, Quaternion.identity);
        }
        Destroy(gameObject);
    }

    public float getHealthRate()
    {
        return 1;
    }
}
