/*
 * Tower that, on each shot, applies a timed effect chosen by AbilityType. The effect goes either
 * to every unit in range whose tag matches targetType, or only to its current target. Start maps
 * the ability to two effect types: the human type names an existing buff to replace, and the mobs
 * type goes into the new effect. Each affected unit has its old buff removed, gets a fresh one and
 * takes damage. Radius, reload and cost are scaled by skill-tree values.
 */
using UnityEngine;
using System;

public class CastTower : TowerBase
{
	public enum TargetType
	{
		Enemy,
		Allied
	}
	public enum AbilityType
	{
		ParalyzeAbility_tower,
		SpeedDownAbility_tower,
		DefenceReductionAbility_tower,
		ConvertAbility_tower
	}

	public AbilityType abilityType;
	public TargetType targetType;

	public float buffedTime = 2;
	public float abilityPower = 1.0f;
	public bool applyToAllInRadius = true;

	private HumanEffect.EffectType selectedHumanEffect_;
	private MobsEffects.EffectType selectedMobsEffect_;
	
	public override int upgradedRange
	{
		// Scaled, then truncated to int. For example, Range 100 with a skill value of 1.25 gives
		// 125; any fractional part is dropped.
		get { return (int) (Range*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerRadius)); }
	}

	public override float upgradedReloadTime {
		get { return ReloadTime*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerSpeed); }
	}
	public override int upgradedCost {
		get { return Mathf.FloorToInt(Cost*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerBuyprice)); }
	}

	/// <summary>
	/// Only Corruption towers get the skill bonus, and only the DefenceReduction case in applyBuff
	/// reads this value.
	/// </summary>
	public virtual float upgradedAbilityPower {
		get {
			float power = abilityPower;
			if(towerType == TowerType.Corruption)
				power = abilityPower*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerBonuscorrupt);
			return power;
		}
	}

	
	public void initWithTemplate(CastTower template)
	{
		base.initWithTemplate(template);
		
		abilityType = template.abilityType;
		targetType = template.targetType;
		buffedTime = template.buffedTime;
		abilityPower = template.abilityPower;
		applyToAllInRadius = template.applyToAllInRadius;
	}
	
	
	// Use this for initialization
	new protected void Start()
	{
		base.Start();
		switch (abilityType) {
		case CastTower.AbilityType.ParalyzeAbility_tower:
			selectedHumanEffect_ = HumanEffect.EffectType.ParalyzeEffect;
			selectedMobsEffect_ = MobsEffects.EffectType.freeze;
			break;
		case CastTower.AbilityType.SpeedDownAbility_tower:
			selectedHumanEffect_ = HumanEffect.EffectType.SpeedDownEffect;
			selectedMobsEffect_ = MobsEffects.EffectType.speeddown;
			break;
		case CastTower.AbilityType.ConvertAbility_tower:
			selectedHumanEffect_ = HumanEffect.EffectType.ConvertToAlliedEffect;
			selectedMobsEffect_ = MobsEffects.EffectType.convert;
			break;
		case CastTower.AbilityType.DefenceReductionAbility_tower:
			selectedHumanEffect_ = HumanEffect.EffectType.SpeedDownEffect;
			selectedMobsEffect_ = MobsEffects.EffectType.resistancedown;
			break;
		}
	}
	
	protected override void Fire(Vector3? target = null)
	{
		base.Fire();
		// Casts on target_, the unit the tower tracks.
		castNow(target_);
	}
	
	private void castNow(HumanBase target)
	{

		TowerBase tower = gameObject.GetComponent<TowerBase>();
		// Keeps units whose tag equals the target type's name ("Enemy" or "Allied"). Flying units
		// are kept only if the tower can attack flyers.
		if(applyToAllInRadius)
		UnitsLayer.instance.ApplyToAllInRadius(transform.position, upgradedRange, (x) => x.tag == targetType.ToString()&&(x.isFlying? tower.canAttackFlyings:true), applyTowerBuff);

		else if(target)
			applyTowerBuff(target, 0);

		if(shootSound!=null)
			playSound(shootSound);
	}
	
	protected void applyTowerBuff(HumanBase enemy, float distance)
	{
		// Removing first is what makes a repeat hit refresh the effect. applyBuff adds only when
		// no buff of that type is present, so without the removal a second hit would do nothing.
		removeBuff(enemy);
		applyBuff(enemy);
		// Every affected unit also takes upgradedDamage, cast to int.
		enemy.Damage(null, (int) upgradedDamage, damageType, damageTypeExtended, upgradedArmorIgnore, true);
	}
	
	protected void removeBuff(HumanBase enemy)
	{
		if(enemy.ContainsBuff(selectedHumanEffect_))
		{
			enemy.RemoveBuffByType(selectedHumanEffect_);
		}
	}
	
	protected void applyBuff(HumanBase enemy)
	{
		if(!enemy.ContainsBuff(selectedHumanEffect_))
		{
			switch (abilityType) {
			case CastTower.AbilityType.ParalyzeAbility_tower:
				enemy.AddBuff(new ParalyzeEffect(selectedMobsEffect_, buffedTime));
				break;
			case CastTower.AbilityType.SpeedDownAbility_tower:
				enemy.AddBuff(new SpeedDownEffect(selectedMobsEffect_, abilityPower, buffedTime));
				break;
			case CastTower.AbilityType.DefenceReductionAbility_tower:
				enemy.AddBuff(new ResistanceReduceEffect(selectedMobsEffect_, upgradedAbilityPower, buffedTime));
				break;
			case CastTower.AbilityType.ConvertAbility_tower:
				// Conversion is done only by a DemonessTower; on any other CastTower the convert
				// case adds nothing.
				DemonessTower dmntower = this as DemonessTower;
				if(dmntower)
				{
					dmntower.tryToConvertEnemy(enemy);
				}
				break;
			}

		}
	}

}
