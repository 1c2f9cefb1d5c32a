/*
 * DamageTower variant whose projectiles carry poison settings. initWithTemplate copies the base
 * fields first and then the poison ones. Each arrow spawned by the base class is marked as a
 * poison projectile and given the duration, chance, damage and damage type.
 */
using UnityEngine;

public class PoisonMageTower : DamageTower {

    public DamageRange poisonDamage = new DamageRange(10, 15);
    public HumanBase.DamageType poisonDamageType = HumanBase.DamageType.Magic;

    public float poisonDuration = 3;
    public float poisonPercent = 0.75f;

    public float upgradedPoisonDuration
    {
        get
        {
            // Scales the base duration by a skill multiplier; with a 3 s base and a multiplier of
            // 1.2 the poison lasts 3.6 s.
            return this.poisonDuration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerBonuspoison);
        }
    }

    public void initWithTemplate(PoisonMageTower template)
    {
        base.initWithTemplate(template);

        poisonDamage = template.poisonDamage;
        poisonDamageType = template.poisonDamageType;
        poisonDuration = template.poisonDuration;
        poisonPercent = template.poisonPercent;
    }

    protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition)
    {
        var arrow = base.spawnArrow(startPosition, targetPosition);
        var p = arrow.GetComponent<ArrowPhysics>();
        p.specialEventDuration = this.upgradedPoisonDuration;
        p.specialEventProbability = poisonPercent;
        p.poisonDamage = poisonDamage;
        p.poisonDamageType = this.poisonDamageType;
        
        p.type = ArrowPhysics.ProjectileType.PoisonProjectile;
        
        return arrow;
    }
}
