/*
 * Player lightning strike with skill-tree upgrades: execute checks readiness, casts at the mouse
 * position, and starts the cooldown and usage stats only when the strike lands on road.
 * castLightning raycasts the screen point onto the road layer, handles an optional water area,
 * marks and damages enemies around the hit point, and reports kill and water counts to
 * stat_LightningDmg.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Lightning : Ability
{
    public GameObject abilityEffect;

    public float armorReduce;
    public float critChance;
    public float critPower;

    public GameObject waterTrigger;
    public GameObject waterSplashes;

    public int abilityDamage = 6;
    public float abilityRadius = 80.0f;

    public float damagedUnitsExtraPriority = 0.5f;

    Vector3 position_;

    protected override string abilityName
    {
        get { return "Lightning"; }
    }

    protected override bool isContinuous
    {
        get { return false; }
    }

    /// <summary>
    /// Ready once the time passes the delay stamp set in execute and no cast is in progress.
    /// </summary>
    public override bool isReady
    {
        get { return (Time.time >= delay && !isCast); }
    }

    /// <summary>
    /// The base cooldown times the skill multiplier; 30 seconds at 0.9 gives 27.
    /// </summary>
    public override float upgradedAbilityCooldown
    {
        get
        {
            return abilityCooldown * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningCooldown);
        }
    }

    public virtual int upgradedAbilityDamage
    {
        get { return (int)(abilityDamage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningDamage)); }
    }

    public virtual float criticalDamageChance
    {
        get { return (SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningCritchance)); }
    }

    /// <summary>
    /// Rolls again on every read: returns the crit-power skill value with probability
    /// criticalDamageChance, else 1.
    /// </summary>
    public virtual float criticalMultiplier
    {
        get { return (Random.Range(0.0f, 1.0f) < criticalDamageChance ? SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningCritpower) : 1); }
    }

    public virtual float upgradedArmorignore
    {
        get { return (SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningArmorreduce)); }
    }

    public virtual float stunChance
    {
        get { return SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningStun); }
    }

    public virtual float stunDuration
    {
        get { return SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningStunduration); }
    }

    /// <summary>
    /// Multiplies damage and cooldown in place and adds to armorReduce, so each extra call
    /// compounds the upgrades.
    /// </summary>
    protected void applyUpgrades()
    {
        abilityDamage = (int)(abilityDamage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningDamage));
        abilityCooldown *= SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningCooldown);
        armorReduce += SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningArmorreduce);
    }

    override public void execute()
    {
        if (isReady)
        {
            onCast();

            // The zero vector is ignored, since getMousePosition defaults to true and the mouse
            // position is used instead.
            GameObject abilityEffect_ = castLightning(new Vector3(0, 0, 0));

            // A null result means the ray missed the road; then no cooldown starts and no charge
            // or stat is recorded.
            if (abilityEffect_)
            {
                delay = Time.time + upgradedAbilityCooldown;
                StatisticsController.instance.addAbilityLandmarkRewindCount("Lightning", -1);
                OnlineStat_AbilityUse();
            }

            onStopCast();

            // This flag is set whether or not the strike landed.
            GameSettings.instance.abilityIsCast = true;
        }
    }

    public GameObject castLightning(Vector3 lightningPosition, bool getMousePosition = true)
    {
        GameObject result = null;

        Vector3 lightningMousePos;
        Ray ray;

        if (getMousePosition)
        {
            position_ = Input.mousePosition;
            lightningMousePos = position_;
            ray = Camera.main.ScreenPointToRay(lightningMousePos);
        }
        else
        {
            position_ = lightningPosition;
            lightningMousePos = position_;
            ray = Camera.main.ScreenPointToRay(lightningMousePos);
        }
        
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1000.0f, (int)GameSettings.instance.roadLayer))
        {
            int numberOfEnemiesKilledByAbility = -1;
            int inWaterCount = 0;

            // When the ray also hits the water trigger, hitInfo is overwritten with the water hit
            // point, so the later area damage and the effect are centred there.
            if (waterTrigger && waterSplashes && waterTrigger.collider.Raycast(ray, out hitInfo, 1000.0f))
            {
                waterSplashes.GetComponent<ParticleSystem>().Play();

                // Tagged enemies whose colliders lie within abilityRadius of the water hit point.
                HashSet<EnemyBase> enemiesInWater = new HashSet<EnemyBase>
                (
                    from x in Physics.OverlapSphere(hitInfo.point, abilityRadius)
                    where x.gameObject.tag == Tag.Enemy
                    select x.GetComponent<EnemyBase>()
                );

                // All enemies carrying the water buff; after ExceptWith only those outside the
                // strike radius remain, and they take half the base, non-upgraded damage.
                HashSet<EnemyBase> enemiesInWaterNow = new HashSet<EnemyBase>
                (
                    from x in GameObject.FindGameObjectsWithTag(Tag.Enemy).Select(x => x.GetComponent<EnemyBase>())
                    where x.ContainsBuff(HumanEffect.EffectType.WaterEffect)
                    select x
                );

                enemiesInWaterNow.ExceptWith(enemiesInWater);

                foreach (EnemyBase enemy in enemiesInWaterNow)
                {
                    int localDamage = Mathf.FloorToInt(abilityDamage / 2);
                    enemy.Damage(null, localDamage, HumanBase.DamageType.Unresistable);

                    if (enemy.health == 0)
                    {
                        inWaterCount++;
                    }
                }

                // Counts enemies reached through the water, near and far, not kills.
                numberOfEnemiesKilledByAbility = enemiesInWater.Count + enemiesInWaterNow.Count;
            }

            UnitsLayer.instance.ApplyToAllInRadius(hitInfo.point, abilityRadius / 2.0f, UnitsLayer.onlyEnemies, attackThisMobs);
            // Targets returned here are checked for zero health below and added to the same count
            // as water kills.
            HumanBase[] targets = UnitsLayer.instance.ApplyToAllInRadius(hitInfo.point, abilityRadius, UnitsLayer.liveActualEnemies, dealAOEDamage);

            foreach (HumanBase enemy in targets)
            {
                if (enemy.health == 0)
                {
                    inWaterCount++;
                }
            }

            GameObject abilityEffect_ = Instantiate(abilityEffect, hitInfo.point, abilityEffect.transform.rotation) as GameObject;

            abilityEffect_.transform.position = new Vector3(abilityEffect_.transform.position.x, abilityEffect_.transform.position.y + 100, abilityEffect_.transform.position.z);
            result = abilityEffect_;
            // Passes the kill count, the water-reached count (0 when the water was not hit), and
            // whether the water was hit.
            stat_LightningDmg(inWaterCount, (numberOfEnemiesKilledByAbility > -1 ? numberOfEnemiesKilledByAbility : 0), (numberOfEnemiesKilledByAbility > -1));
        }
        return result;
    }

    private void attackThisMobs(HumanBase enemy, float distance)
    {
        enemy.AddBuff(new PriorityEffect(damagedUnitsExtraPriority));
    }

    void dealAOEDamage(HumanBase enemy, float distance)
    {
        float distanceMultiplier = 1.0f - (distance / abilityRadius);

        // Damage falls off with distance, is scaled by a fresh crit roll, and is floored at the
        // upgraded damage times the penalty skill value. With upgraded damage 6, no crit and
        // distance 40 of 80 it is floor(3) = 3; a penalty of 0.25 sets the floor at 1.
        int localDamage = Mathf.FloorToInt(upgradedAbilityDamage * criticalMultiplier * distanceMultiplier);
        int minimalDamage = Mathf.FloorToInt(upgradedAbilityDamage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.LightningDamagepenalty));

        if (localDamage < minimalDamage)
        {
            localDamage = minimalDamage;
        }

        int result = enemy.Damage(null, localDamage, HumanBase.DamageType.Unresistable, HumanBase.DamageTypeExt.Default, upgradedArmorignore, true);

        // A stun can only follow a hit that returned positive damage.
        if (result > 0)
        {
            if (Random.Range(0.0f, 1.0f) < stunChance)
            {
                enemy.AddBuff(new ParalyzeEffect(MobsEffects.EffectType.stun, stunDuration));
            }
        }
    }

    protected virtual void stat_LightningDmg(int commonKillCount, int inWaterCount, bool inWater)
    {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LightningKill, commonKillCount);
        // LightningDamageInWater keeps the best single-strike value: it is cleared and refilled
        // only when this strike's count exceeds it.
        if (inWaterCount > StatisticsController.instance.getCounterValue(StatisticsController.Counters.LightningDamageInWater))
        {
            StatisticsController.instance.clearOtherCounter(StatisticsController.Counters.LightningDamageInWater);
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LightningDamageInWater, inWaterCount);
        }
        if (inWater)
        {
            Achievements.instance.completeAchieve("LightningInWater");
        }

    }

    protected virtual void OnlineStat_AbilityUse()
    {
        StatEvent event_ = new StatEvent("ability.use", GameSettings.instance.levelIndex, "Lightning", null, null, WavesManager.instance.waveToShow);

        Stat.instance.sendEventWithDelay(event_);

    }
}
