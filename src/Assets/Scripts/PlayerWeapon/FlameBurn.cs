/*
 * Component that damages the IHittable found on its parents once every period seconds; a period of
 * zero or less turns the damage off.
 */
using UnityEngine;

public class FlameBurn : MonoBehaviour
{
    public float period = 1;
    public DamageData damage;
    float timer;
    IHittable target;

    void Start()
    {
        target = GetComponentInParent<IHittable>();
    }

    void Update()
    {
        if (period > 0) {
            timer += Time.deltaTime;
            // Catches up missed ticks: with period 1 and a 2.3 s frame, two hits land and 0.3 s
            // carries over.
            while (timer > period) {
                var damageData = damage.clone();
                GameController.DoDamageModify(this, damageData);
                target.damage(damageData);
                timer -= period;
            }
        }
    }
}
