/*
 * Area-damage tower whose stats pick a skill-tree branch by towerType. Artillery, napalm and
 * mortar towers use the mortar skills, grenadiers the gun-tower skills, and fire mages the mage
 * skills. Any other type keeps its base damage, range and reload time and gets no stun or critical
 * hits. spawnArrow passes the blast radius, the stun values and, for mortar and grenadier towers,
 * an area-damage falloff to the projectile's ArrowPhysics.
 */
using UnityEngine;

public class MortarTower : DamageTower 
{
	public float damageRadius;

	public void initWithTemplate(MortarTower template)
	{
		damageRadius = template.damageRadius;
		base.initWithTemplate(template);
	}

	public override DamageRange upgradedDamage
	{   
		get 
		{	
			// This default applies to tower types not listed below.
			DamageRange ret = Damage;
			switch (towerType)
			{
			case TowerType.ArtileryTower:	
			case TowerType.NapalmTower:
			case TowerType.MortarTower:	
				ret = this.Damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerDamage);	
				break;
			case TowerType.Grenadier:
				ret = this.Damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerDamage);	
				break;
			case TowerType.FireMage:
				ret = this.Damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerDamage);	
				break;
			}
			return ret;
		}
	}

	public override int upgradedRange
	{   
		get 
		{	
			int ret	= this.Range;
			switch (towerType)
			{
			case TowerType.ArtileryTower:	
			case TowerType.NapalmTower:
			case TowerType.MortarTower:	
				// The result is truncated to int; for example, Range 100 with a skill value of
				// 1.25 gives 125.
				ret = (int)(this.Range * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerRadius));
				break;
			case TowerType.Grenadier:
				ret = (int)(this.Range * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerRadius));
				break;
			case TowerType.FireMage:
				ret = (int)(this.Range * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerRadius));
				break;
			}
			return ret;
		}
	}

	public override float upgradedReloadTime
	{   
		get 
		{	
			float ret	= this.ReloadTime;
			switch (towerType)
			{
			case TowerType.ArtileryTower:	
			case TowerType.NapalmTower:
			case TowerType.MortarTower:	
				// Reload time is multiplied, so a skill value below 1 shortens the delay between
				// shots.
				ret = this.ReloadTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerSpeed);
				break;
			case TowerType.Grenadier:
				ret = this.ReloadTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerSpeed);
				break;
			case TowerType.FireMage:
				ret = this.ReloadTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerSpeed);
				break;
			}
			return ret;
		}
	}

	public virtual float stunChance
	{
		get 
		{	
			// Fire mages and unlisted types get no stun.
			float ret = 0.0f;
			switch (towerType)
			{
			case TowerType.ArtileryTower:	
			case TowerType.NapalmTower:
			case TowerType.MortarTower:	
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerStun);	
				break;
			case TowerType.Grenadier:
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerBonusgrenadier);
				break;
			}
			return ret;
		}
	}

	public virtual float stunDuration
	{
		get 
		{	
			float ret = 0;
			switch (towerType)
			{
			case TowerType.ArtileryTower:	
			case TowerType.NapalmTower:
			case TowerType.MortarTower:	
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerStunduration);	
				break;
			case TowerType.Grenadier:
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerGrenadierduration);
				break;
			}
			return ret;
		}
	}
	public override float criticalDamageChance
	{
		get 
		{	
			// Only grenadiers and fire mages can land critical hits.
			float ret	= 0.0f;
			switch (towerType)
			{
			case TowerType.Grenadier:	
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerCritchance);
				break;
			case TowerType.FireMage:	
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerCritchance);
				break;
			}
			return ret;
		}
	}

	public override float criticalMultiplier
	{
		get 
		{	
			// A new roll is made on each read. With a chance of 0 the roll is always at least 0,
			// so the multiplier stays 1.
			var probablity	= Random.Range(0.0f, 1.0f);
			if (probablity >= criticalDamageChance)
				return 1.0f;

			// Fire mages use a fixed double multiplier, while grenadiers take theirs from the
			// skill value.
			float ret	= 2.0f;
			switch (towerType)
			{
			case TowerType.Grenadier:	
				ret = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerCritpower);
				break;
			}
			return ret;
		}
	}

	protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition)
	{
		var obj = base.spawnArrow(startPosition, targetPosition);
		var comp = obj.GetComponent<ArrowPhysics>();
		// Set on the projectile so the blast radius applies when it lands.
		comp.damageRadius = damageRadius;

		comp.stunChance = stunChance;
		comp.stunDuration = stunDuration;

		// Derived towers that call this method can overwrite the type afterwards.
		comp.type = ArrowPhysics.ProjectileType.MortarProjectile;

		// support decreasing damage depending on distance to enemy
		switch(towerType)
		{
		// Artillery, napalm and fire mage projectiles keep whatever minimum percent the projectile
		// already has.
		case TowerType.MortarTower:
			comp.aoeDamageMinPercent = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerDamagepenalty);
			break;
		case TowerType.Grenadier:
			// Grenadier splash damage never falls below half, however far the enemy is from the
			// blast.
			comp.aoeDamageMinPercent = 0.5f;
			break;
		}

		return obj;
	}

	
}
