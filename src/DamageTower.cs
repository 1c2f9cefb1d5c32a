/*
 * Projectile tower whose stats are adjusted by skill-tree values picked by towerType, which falls
 * into gun, mage and lightning groups. It overrides getTargetPosition to aim ahead of a moving
 * unit, and spawnArrow to create an ArrowPhysics projectile. spawnArrow fires the projectile at
 * the given point and copies damage, crit, armor ignore, slow and teleport settings onto it.
 * Several getters roll random numbers, so separate reads can give different results.
 */
using System;
using UnityEngine;

public class DamageTower : TowerBase
{
	public GameObject projectileTemplate;
	protected ObjectsPool projectilesPool_;
	public float positionPredictionTime = 1.0f;
	public float arrowSpeed;
	public float arrowHeight;
	public float teleportDistance;
	public float slowEffectDuration = 2;
	
	/// <summary>
	/// Only Spamer towers slow their targets; every other type gives power 0, which is still copied
	/// onto each projectile.
	/// </summary>
	public virtual float slowEffectPower
	{
		get {
			float resultSlowEffect = 0;
			if (towerType == TowerBase.TowerType.Spamer)
				resultSlowEffect = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerBonusspammer);
			return resultSlowEffect;;
		}
	}

	/// <summary>
	/// For example, ReloadTime 2 with a GuntowerSpeed value of 0.5 gives 1 for the gun group.
	/// </summary>
	public override float upgradedReloadTime {
		get {
			float upgradedReloadTime_ = ReloadTime;
			switch ( towerType ){
				
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
				// Types not listed here keep the base reload time.
				upgradedReloadTime_ = ReloadTime*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerSpeed);
				break;
				
			case TowerBase.TowerType.MageTower:
			case TowerBase.TowerType.PoisonMage:
			case TowerBase.TowerType.IceMage:
				upgradedReloadTime_ = ReloadTime*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerSpeed);
				break;

			case TowerBase.TowerType.LightningTower:
				upgradedReloadTime_ = ReloadTime*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerSpeed);
				break;
			}
			return upgradedReloadTime_;
		}
	}

	public virtual float upgradedTeleportDistance {
		get {
			return teleportDistance;
		}
	}
	
	/// <summary>
	/// Multiplies the DamageRange by the group's skill value. The UnitsTower and MortarTower cases
	/// keep Damage unchanged, as do types that are not listed.
	/// </summary>
	public override DamageRange upgradedDamage {
		get {
			DamageRange damage_ = Damage;
			switch ( towerType ){
			
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
				damage_ = Damage*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerDamage);
				break;
			case TowerBase.TowerType.UnitsTower:
				break;
			case TowerBase.TowerType.MortarTower:
				break;
				
			case TowerBase.TowerType.LightningTower:
				damage_ = Damage*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerDamage);
				break;

			case TowerBase.TowerType.MageTower:
			case TowerBase.TowerType.PoisonMage:
			case TowerBase.TowerType.IceMage:
				damage_ = Damage*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerDamage);
				break;
			}
			return damage_;
		}
	}

	/// <summary>
	/// Scaled, then truncated to int. Types outside the gun and mage groups keep Range.
	/// </summary>
	public override int upgradedRange {
		get {
			int range_;
			switch ( towerType ){
				
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
				range_ = (int)(Range*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerRadius));
				break;
			case TowerBase.TowerType.MageTower:
			case TowerBase.TowerType.PoisonMage:
			case TowerBase.TowerType.IceMage:
				range_ = (int)(Range*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerRadius));
				break;
				
			default:
				range_ = Range;
				break;
			}
			return range_;
		}
	}
	
	/// <summary>
	/// Returns a chance from the skill tree, which criticalMultiplier compares with its roll; types
	/// that are not listed get 0.
	/// </summary>
	public override float criticalDamageChance {
		get {
			float critChance = 0;
			switch (towerType) 
			{
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
				critChance = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerCritchance);
				break;
			case TowerBase.TowerType.UnitsTower:
				break;
			case TowerBase.TowerType.MortarTower:
				break;
			case TowerBase.TowerType.MageTower:
			case TowerBase.TowerType.PoisonMage:
			case TowerBase.TowerType.IceMage:
				critChance = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerCritchance);
				break;
			}
			return critChance;
		}
	}

	/// <summary>
	/// Rolls each time it is read. With a chance of 0.1, a roll of 0.05 is a crit and returns 2, or
	/// the gun crit power for gun types; a roll of 0.5 returns 1.
	/// </summary>
	public override float criticalMultiplier {
		get {
			float rollupCritical = UnityEngine.Random.Range(0.0f, 1.0f);
			if(rollupCritical < criticalDamageChance)
			{
				float critMult = 2.0f;
				switch (towerType) 
				{
				case TowerBase.TowerType.GunTower:
				case TowerBase.TowerType.Sniper:
				case TowerBase.TowerType.Spamer:
				case TowerBase.TowerType.Grenadier:
					critMult = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerCritpower);
					break;
				default:
					break;
				}

				return critMult;
			}
			return 1.0f;
		}
	}

	/// <summary>
	/// Only Snipers can one-shot, and each read makes a new roll.
	/// </summary>
	public override bool oneshot
	{
		get {
			if( towerType == TowerBase.TowerType.Sniper )
			{
				float chance = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerBonussniper);
				return UnityEngine.Random.Range(0.0f, 1.0f) < chance;//chance of one shot
			}
			
			return false;
		}
	}


	/// <summary>
	/// Mage types floor the scaled cost: Cost 101 with a value of 0.5 gives 50.5, which floors to
	/// 50. Other types pay Cost.
	/// </summary>
	public override int upgradedCost {
		get {
			int cost_ = 0;
			switch ( towerType )
			{
			case TowerBase.TowerType.FireMage:
			case TowerBase.TowerType.PoisonMage:
			case TowerBase.TowerType.IceMage:
			case TowerBase.TowerType.MageTower:
				cost_ = Mathf.FloorToInt(Cost*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerBuyprice));
				break;
				
			default:
				cost_ = Cost;
				break;
			}
			return cost_;
		}
	}

	/// <summary>
	/// Built on upgradedCost, so mage cost scaling also lowers the sell price. With upgradedCost
	/// 100 and a multiplier of 0.5, the sell price is 50.
	/// </summary>
	public override int upgradedSellPrice {
		get {
			int sellPrice_ = 0;
			
			switch ( towerType )
			{
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
			case TowerBase.TowerType.Grenadier:
				sellPrice_ = Mathf.FloorToInt(upgradedCost*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerSellprice));
				break;
				
			default:
				sellPrice_ = Mathf.FloorToInt(upgradedCost*defaultSellMultiplier);
				break;
			}
			return sellPrice_;
		}
	}

	/// <summary>
	/// The gun group and plain MageTower take armor ignore from the skill tree; every other type
	/// uses its own armorignore field.
	/// </summary>
	public override float upgradedArmorIgnore {
		get {
			float armorIgnore_ = 0.0f;
			switch ( towerType )
			{
				
			case TowerBase.TowerType.GunTower:
			case TowerBase.TowerType.Sniper:
			case TowerBase.TowerType.Spamer:
			case TowerBase.TowerType.Grenadier:
				armorIgnore_ = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.GuntowerArmorignor);
				break;
			case TowerBase.TowerType.MageTower:
				armorIgnore_ = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerArmorignor);
				break;

			default:
				armorIgnore_ = armorignore;
				break;
			}
			return armorIgnore_;
		}
	}

	
	public void initWithTemplate(DamageTower template)
	{
		arrowSpeed = template.arrowSpeed;
		arrowHeight = template.arrowHeight;
		positionPredictionTime = template.positionPredictionTime;
		teleportDistance = template.teleportDistance;
		slowEffectDuration = template.slowEffectDuration;
		// Only the prefab reference is copied; spawnArrow instantiates it again for every shot.
		projectileTemplate = template.projectileTemplate;

		base.initWithTemplate(template);

	}
	
	protected override Vector3 getTargetPosition(Vector3? target)
	{
		Vector3 position;
		// With no target unit (or one gone back to the pool this frame), an explicit point wins over
		// the stored target position.
		if(target_ == null || !target_.gameObject.activeSelf)
		{
			if(target != null)
				position = target.Value;
			else
				position = targetPosition_;
		}
		else
		{
			NavMeshAgent agent = target_.GetComponent<NavMeshAgent>();
			SuperSprite ssprite = target_.GetComponentInChildren<SuperSprite>();
			Vector3 velocity = HumanBase.To2D(agent.velocity);
			// The offset is the current sprite's local position plus its center point, so the shot
			// aims at the drawn sprite rather than the unit's root. The velocity passed through
			// To2D, times positionPredictionTime, leads a moving unit.
			Vector3 offset = ssprite.CurrentSprite.transform.localPosition + ssprite.CurrentSprite.GetCenterPoint();
			position = target_.transform.position + offset + velocity * positionPredictionTime;
		}
		return position;
	}
	
	protected override void Fire(Vector3? target = null)
	{
		base.Fire(target);
		
		if(shootSound!=null)
			playSound(shootSound);
	}
	
	/// <summary>
	/// Creates a new object for every shot: an instance of the prefab, or else a bare object named
	/// "Projectile". ArrowPhysics is added if it is missing.
	/// </summary>
	protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition)
	{
		GameObject arrow; //bullets
		if(projectileTemplate != null)
		{
			arrow = Instantiate(projectileTemplate) as GameObject;
		}
		else
		{
			arrow = new GameObject("Projectile");
		}

		ArrowPhysics arrowBody = arrow.GetComponent<ArrowPhysics>();
		if(arrowBody == null)
		{
			arrowBody = arrow.AddComponent<ArrowPhysics>();
		}

		arrow.transform.position = startPosition;
		arrow.transform.rotation = Quaternion.LookRotation(new Vector3(0, 1, 0));

		arrowBody.fire(startPosition, targetPosition, arrowSpeed, arrowHeight, target_);
		// criticalMultiplier is read here once per projectile, so each shot gets its own crit
		// roll; oneshot below is also rolled per shot.
		arrowBody.damage = upgradedDamage*criticalMultiplier;
		arrowBody.armorIgnore = upgradedArmorIgnore;
		arrowBody.damageType = damageType;
		arrowBody.damageTypeExtended = damageTypeExtended;
		arrowBody.oneshot = oneshot;
		arrowBody.hitSound = hitSound;
		arrowBody.hitParticle = hitParticle;
		arrowBody.parentTower = this;
		arrowBody.type = ArrowPhysics.ProjectileType.Arrow;
		arrowBody.slowEffectPower = slowEffectPower;
		arrowBody.slowEffectDuration = slowEffectDuration;
		if (towerType == TowerBase.TowerType.MageTower
			|| towerType == TowerBase.TowerType.IceMage
			|| towerType == TowerBase.TowerType.PoisonMage)
		{
			// The teleport skill value is multiplied by 100 before being passed in, so 0.25
			// becomes 25. On success the projectile gets teleportDistance.
			if (Utils.executeRandomAction(
				(SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerTeleportchance))*100)
			)
				arrowBody.teleportEffectDistance = teleportDistance;
		}

		return arrow;
	}
}
