/*
 * Gives a damage-over-time buff to enemies standing in this trigger while it is active, and
 * removes the buff when they leave or when the firewall is deactivated. activate must be called
 * first: it sets the damage, type and duration, and whether flying enemies are hit. activate also
 * finds a Landmark_Desert_2_1 in the scene, which is told about each enemy that gets the buff.
 */
using System;
using UnityEngine;

public class Firewall : MonoBehaviour
{
    bool isActive = false;
    bool applyOnFlying = false;

    public DamageRange damage { get; set; }

    public HumanBase.DamageType damageType { get; set; }

    public float duration { get; set; }

    private Landmark_Desert_2_1 landmark;
    

    public void activate(DamageRange newDamage, HumanBase.DamageType newType, float newDuration, bool damageFlying = false)
    {
        isActive = true;
        damage = newDamage;
        damageType = newType;
        duration = newDuration;
        applyOnFlying = damageFlying;

        landmark = FindObjectOfType(typeof(Landmark_Desert_2_1)) as Landmark_Desert_2_1;
    }

    public void deactivate()
    {
        isActive = false;
        // Clears the buff from every enemy, not only from those inside the trigger.
        Array.ForEach(UnitsLayer.instance.GetUnits(UnitsLayer.onlyEnemies), x => x.RemoveBuffByType(HumanEffect.EffectType.LMFirewallEffect));
    }

    void OnTriggerStay(Collider other)
    {
        // The buff check keeps an enemy to one firewall buff at a time; a new one is added only
        // after the old one is gone.
        if (isActive && other.gameObject.tag == Tag.Enemy && !other.GetComponent<EnemyBase>().ContainsBuff(HumanEffect.EffectType.LMFirewallEffect))
        {
            EnemyBase enemy = other.GetComponent<EnemyBase>();
            if (!enemy.isFlying || (enemy.isFlying && applyOnFlying))
            {
                enemy.AddBuff(new DotDamage(null, HumanEffect.EffectType.LMFirewallEffect, damage, damageType, duration));
                if (landmark)
                {
                    landmark.addDamagedEnemy(enemy);
                }
                
            }
        }

	}

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == Tag.Enemy && other.GetComponent<EnemyBase>().ContainsBuff(HumanEffect.EffectType.LMFirewallEffect))
        {
            other.GetComponent<EnemyBase>().RemoveBuffByType(HumanEffect.EffectType.LMFirewallEffect);
        }
    }
}
