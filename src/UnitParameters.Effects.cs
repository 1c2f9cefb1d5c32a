/*
 * Defines the timed status effects put on units. The base effect holds a speed multiplier,
 * regeneration, resistances, damage-over-time values and an optional visual, and each subclass
 * fills some of these in its constructor. Most subclasses set ExpireTime as an absolute time built
 * from Time.time. onApply, Update and onRemove are the hooks for start, tick and end. Subclasses
 * that change unit state in onApply undo it in onRemove, so the two must be paired on the same
 * unit. Optional effects add a health-scaled chance check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class HumanEffect
{
    public enum EffectType
    {
        Default,
        WaterEffect,
        RegenerationEffect,
        SpeedUpEffect,
        SpeedDownEffect,
        ResistanceUpEffect,
        ResistanceReduceEffect,
        ConvertToAlliedEffect,
        ConvertToEnemyEffect,
        LMPoisonEffect,
        LMFirewallEffect,
        ParalyzeEffect,
        NapalmEffect,
        PoisonTowerEffect,
        FearEffect
    }
    public Transform mobEffect;
    /// <summary>
    /// Nullable: when null, onApply plays no visual and mobEffect stays unset, so onRemove has
    /// nothing to stop.
    /// </summary>
    private MobsEffects.EffectType? mobEffectType;

    public HumanEffect(MobsEffects.EffectType? mobEffectType_, EffectType type = EffectType.Default)
    {
        Type = type;
        // Neutral defaults: a multiplier of 1 and regeneration of 0 leave the unit unchanged
        // unless a subclass overrides them.
        SpeedMultiplier = 1f;
        Regeneration = 0;
        Resistances = new List<HumanBase.Resistance>();
        mobEffectType = mobEffectType_;
    }

    public EffectType Type { get; set; }    

    public float ExpireTime { get; set; }

    public float SpeedMultiplier { get; set; }

    public int Regeneration { get; set; }
    
    public DamageRange dotDamage { get; set; }

    public HumanBase.DamageType dotType { get; set; }

    public List<HumanBase.Resistance> Resistances { get; set; }

    public float TotalResistance(HumanBase.DamageType damageType)
    {
        // Sums every entry for the given damage type and gives 0 when none match; e.g. Magic
        // entries of 0.2 and -0.1 give 0.1.
        return Resistances.Where(x => x.damageType == damageType).Aggregate(0f, (a, b) => a + b.value);
    }
    
    public virtual void onApply(HumanBase human)
    {
        // Only living units get the visual, so a dead unit never gets a particle object attached.
        if( mobEffectType != null && human.health > 0)
        {
            mobEffect = human.GetComponent<MobsEffects>().playEffect((MobsEffects.EffectType)mobEffectType);
        }
        
    }

    public virtual void onRemove(HumanBase human)
    {
        if (mobEffect)
        {
            // Stops every particle system under the visual before it is destroyed.
            Utils.applyToAllObjectsRecursively(mobEffect, obj => {
                if (obj != null)
                {
                    ParticleSystem ps = obj.gameObject.particleSystem;
                    if (ps != null)
                    {
                        ps.Stop();
                    }
                }
            });
            // Stun and freeze visuals vanish at once; any other visual is destroyed 2 seconds
            // after its particles were stopped.
            if (mobEffect.name.Contains("StunnedMob") || mobEffect.name.Contains("FrozenMob"))
            {
                GameObject.Destroy(mobEffect.gameObject);
            }
            else
            {
                GameObject.Destroy(mobEffect.gameObject, 2f);
            }
        }
    }

    public virtual void Update(HumanBase human)
    {

    }
}

public class OptionalHumanEffect : HumanEffect
{
    /// <summary>
    /// Fallback health bounds, replaced in the constructor by the values from the objects library.
    /// </summary>
    private int weakUnitHealth = 0;
    private int strongUnitHealth = 1;
    private float weakUnitEffectPercent;
    private float strongUnitEffectPercent;
    public OptionalHumanEffect(MobsEffects.EffectType? mobEffectType_, HumanEffect.EffectType type = EffectType.Default, float weakPercent = 0.95f, float strongPercent = 0.05f) : base(mobEffectType_, type)
    {
        TheGame.instance.objectsLibrary.getMinMaxEnemyHealth(out weakUnitHealth, out strongUnitHealth);
        weakUnitEffectPercent = weakPercent;
        strongUnitEffectPercent = strongPercent;
    }

    /// <summary>
    /// Interpolates the chance linearly between weakUnitEffectPercent at weakUnitHealth and
    /// strongUnitEffectPercent at strongUnitHealth, using the unit's original rather than current
    /// health. Example with defaults 0.95 and 0.05, bounds 100 and 1000 and health 550: 0.95 - 450
    /// * 0.9 / 900 = 0.5. Both differences are taken as absolute values, so the chance always falls
    /// as health rises past weakUnitHealth.
    /// </summary>
    public bool checkEffectOnUnit(HumanBase unit)
    {
        int unitHealth = unit.originalHealth;
        float chance = weakUnitEffectPercent - ((unitHealth - weakUnitHealth) * Mathf.Abs(strongUnitEffectPercent - weakUnitEffectPercent) / Mathf.Abs(strongUnitHealth - weakUnitHealth));
        return Utils.executeRandomAction(0.0f, 1.0f, chance);
    }
}

public class WaterEffect : HumanEffect
{
    public WaterEffect(MobsEffects.EffectType? mobEffectType_ = null) : base(mobEffectType_, EffectType.WaterEffect)
    {
        // Halves speed; no ExpireTime is set here, so it stays at its default of 0.
        SpeedMultiplier = 0.5f;
    }
}

public class RegenerationEffect : HumanEffect
{
    public RegenerationEffect(MobsEffects.EffectType? mobEffectType_, float abilityPower, float expiredTime) : base(mobEffectType_, EffectType.RegenerationEffect)
    {
        // The cast truncates toward zero, e.g. 4.9 becomes 4.
        Regeneration = (int)abilityPower;
        ExpireTime = Time.time + expiredTime;
    }
}

public class SpeedUpEffect : HumanEffect
{
    public SpeedUpEffect(MobsEffects.EffectType? mobEffectType_, float abilityPower, float expiredTime) : base(mobEffectType_, EffectType.SpeedUpEffect)
    {
        // The power is used directly as the multiplier, so values above 1 speed the unit up.
        SpeedMultiplier = abilityPower;
        ExpireTime = Time.time + expiredTime;
    }
}

public class SpeedDownEffect : HumanEffect
{
    public SpeedDownEffect(MobsEffects.EffectType? mobEffectType_, float power, float expiredTime) : base(mobEffectType_, EffectType.SpeedDownEffect)
    {
        SpeedMultiplier = power;
        ExpireTime = Time.time + expiredTime;
    }
}

public class ConvertToAlliedEffect : OptionalHumanEffect
{
    private bool previousState_;
    /// <summary>
    /// Both percentages are 0, so the interpolated chance in checkEffectOnUnit works out to 0 for
    /// effects built this way.
    /// </summary>
    public ConvertToAlliedEffect(MobsEffects.EffectType? mobEffectType_, float duration): base(mobEffectType_, EffectType.ConvertToAlliedEffect,0f,0f)
    {
        ExpireTime = Time.time + duration;
    }

    public ConvertToAlliedEffect(MobsEffects.EffectType? mobEffectType_, float weakUnitEffectPercent, float strongUnitEffectPercent, float duration) : base(mobEffectType_, EffectType.ConvertToAlliedEffect, weakUnitEffectPercent, strongUnitEffectPercent)
    {
        ExpireTime = Time.time + duration;
    }
    
    public override void onApply(HumanBase human)
    {
        base.onApply(human);
        // The unit's side is saved here and restored in onRemove, so onApply must run first on the
        // same instance and an instance should serve only one unit.
        previousState_ = human.isAllied;
        human.isAllied = true;
        
    }

    public override void onRemove(HumanBase human)
    {
        base.onRemove(human);
        human.isAllied = previousState_;
    }
    
}

public class ConvertToEnemyEffect : HumanEffect
{   
    private bool previousState_;
    public ConvertToEnemyEffect(MobsEffects.EffectType? mobEffectType_, float duration) : base(mobEffectType_, EffectType.ConvertToEnemyEffect)
    {
        ExpireTime = Time.time + duration;
    }

    public override void onApply(HumanBase human)
    {
        base.onApply(human);
        // Same save-and-restore as ConvertToAlliedEffect, but it forces the unit to the enemy
        // side.
        previousState_ = human.isAllied;
        human.isAllied = false;
    }

    public override void onRemove(HumanBase human)
    {
        base.onRemove(human);
        human.isAllied = previousState_;
    }


}

public class ResistanceUpEffect : HumanEffect
{

    public ResistanceUpEffect(MobsEffects.EffectType? mobEffectType_, float power, float expiredTime) : base(mobEffectType_, EffectType.ResistanceUpEffect)
    {
        HumanBase.Resistance res = new HumanBase.Resistance();
        res.damageType = HumanBase.DamageType.Magic;
        res.value = power;
        Resistances.Add(res);

        res = new HumanBase.Resistance();
        res.damageType = HumanBase.DamageType.Physical;
        res.value = power;
        Resistances.Add(res);

        ExpireTime = Time.time + expiredTime;
    }
}

public class ResistanceReduceEffect : HumanEffect
{
    public ResistanceReduceEffect(MobsEffects.EffectType? mobEffectType_, float power, float expiredTime) : base(mobEffectType_, EffectType.ResistanceReduceEffect)
    {
        // Forces the power negative so it lowers resistance; e.g. 0.3 and -0.3 both become -0.3
        // for Magic and for Physical.
        if (power > 0) power *= -1;
        HumanBase.Resistance res = new HumanBase.Resistance();
        res.damageType = HumanBase.DamageType.Magic;
        res.value = power;
        Resistances.Add(res);

        res = new HumanBase.Resistance();
        res.damageType = HumanBase.DamageType.Physical;
        res.value = power;
        Resistances.Add(res);

        ExpireTime = Time.time + expiredTime;
    }
}

public class DotDamage : HumanEffect
{
    /// <summary>
    /// Next time a tick may hit. It starts at 0, so the first Update with a positive max ticks
    /// immediately.
    /// </summary>
    private float dotTime;

    public DotDamage(MobsEffects.EffectType? mobEffectType_, EffectType effect, DamageRange damage, HumanBase.DamageType damageType, float expiredTime) : base(mobEffectType_, effect)
    {
        dotDamage = damage;
        dotType = damageType;
        ExpireTime = Time.time + expiredTime;
    }

    public override void Update(HumanBase human)
    {
        // A max of 0 or less turns ticking off. Otherwise one roll between min and max is rounded
        // and dealt with no attacker, at most once per second; e.g. a range of 3 to 6 rolling 4.6
        // deals 5.
        if (dotDamage.max > 0 && dotTime < Time.time)
        {
            int dmg = Mathf.RoundToInt(UnityEngine.Random.Range(dotDamage.min, dotDamage.max));
            human.Damage(null, dmg, dotType);
            dotTime = Time.time + 1f;
        }
    }
}

public class ParalyzeEffect : HumanEffect
{

    public ParalyzeEffect(MobsEffects.EffectType? mobEffectType_,float expiredTime) : base(mobEffectType_, EffectType.ParalyzeEffect)
    {
        ExpireTime = Time.time +expiredTime;
    }

    public override void onApply(HumanBase human)
    {
        base.onApply(human);
        human.isParalyze = true;
    }

    public override void onRemove(HumanBase human)
    {
        base.onRemove(human);
        // Clears the flag only when no other paralyze effect remains on the unit, so overlapping
        // paralyzes keep it set until the last one ends.
        if (!human.ContainsBuff(EffectType.ParalyzeEffect))
            human.isParalyze = false;
    }


}

public class PriorityEffect : HumanEffect
{
    private float power_;
    public PriorityEffect(float power) : base(null) {
        power_ = power;
    }

    public override void onApply(HumanBase human)
    {
        // Adds on apply and subtracts the same amount on remove, so the priority returns to its
        // earlier value; no visual plays because the base gets null and is not called.
        human.attackPriority += power_;
    }

    public override void onRemove(HumanBase human)
    {
        human.attackPriority -= power_;
    }
}

public class FearEffect : OptionalHumanEffect
{
    public FearEffect(MobsEffects.EffectType? mobEffectType_,float weakPercent, float strongPercent, float expiredTime): base(mobEffectType_, EffectType.FearEffect, weakPercent, strongPercent)
    {
        ExpireTime = Time.time + expiredTime;
    }
    public override void onApply(HumanBase human)
    {
        base.onApply(human);
        EnemyBase enemy = human as EnemyBase;
        // Only enemies are rerouted; other units just get the visual.
        if (enemy)
        {
            enemy.ResetDestination();
            // Replaces the route with 20 points alternating between the spawn point and the
            // current position, followed by the spawn point's waypoints.
            for (int i = 0; i < 10; i++)
            {
                enemy.AddDestination(enemy.ParentDivision.spawnPoint.transform.position);
                enemy.AddDestination(enemy.transform.position);
            }

            foreach (Transform transform in enemy.ParentDivision.spawnPoint.waypoints)
            {
                enemy.AddDestination(transform.position);
            }
            // The fleeing enemy cannot be targeted and leaves any fight.
            human.cannotBeTarget = true;
            human.stopFighting(true);
        }
    }
    public override void onRemove(HumanBase human)
    {
        base.onRemove(human);
        // At the end the unit is teleported in fear mode and becomes targetable again; this also
        // runs for units that are not enemies.
        TeleportEffect teleport = new TeleportEffect(TeleportEffect.TeleportMode.Fear);
        teleport.teleportUnit(human);
        human.cannotBeTarget = false;
    }
}
