/*
 * Passive weapon that, while enabled, hooks the global damage-modify event and scales every damage
 * value by 1 + damageBoost, so the default 0.2 multiplies damage by 1.2.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BatteryEmpowerSystem : PlayerWeapon
{
    public float damageBoost = 0.2f;

    void OnEnable()
    {
        GameController.instance.onDamageModify += ModifyDamage;
    }

    void OnDisable()
    {
        GameController.instance.onDamageModify -= ModifyDamage;
    }

    void ModifyDamage(object modifier, DamageData damageData)
    {
        damageData.damage *= 1 + damageBoost;
    }

    public override bool isPassive()
    {
        return true;
    }
}
