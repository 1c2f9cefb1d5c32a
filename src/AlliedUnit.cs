/*
 * A player-side unit built on HumanBase whose stats are scaled by skill-tree values. The upgraded*
 * getters multiply base health, regeneration, damage and resistances by the matching Unitstower
 * skill values, and applyUpgrades writes several of them back into the base fields. Start records
 * the spawn position as the rally point, fades the unit in and turns it toward the first wave's
 * spawn point. When its target says Bye, or returnToDuty runs, the unit runs back to returnPoint_,
 * first waiting for a fight animation to finish. Banshees, DeathKnights and DeathArchers each get
 * an extra skill-driven effect in Damage or criticalMultiplier.
 */
using UnityEngine;

public class AlliedUnit : HumanBase
{
	public new enum UnitType 
	{
		Skeleton = 0,
		Hellboy,
		DeathArcher,
		DeathKnights,
		Banshees
	}

	public UnitType unitType;

	public override int upgradedHealth
	{
		get
		{
			return (int)(health * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerHp));
		}
	}

	public override int upgradedRegeneration
	{
		get
		{
			return (int)(regeneration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerRegen));
		}
	}

	public override DamageRange upgradedDamage
	{
		get
		{
			return damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerDamage);
		}

	}
	
	public override DamageRange upgradedRangedDamage
	{
		get
		{
			return rangedDamage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerDamage);
		}
	}

	public override float upgradedArmorignore
	{
		get
		{
			// Unlike the other upgrades, this is the skill value itself and is not multiplied by a
			// base field.
			return SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerArmorignor);
		}
	}

	public override float criticalMultiplier
	{
		get
		{
			// Only DeathArchers roll here: the skill value is passed to executeRandomAction as the
			// chance, and a hit doubles the multiplier. The roll is made on every read of the
			// property, so two reads need not agree.
			if (unitType == UnitType.DeathArcher)
			{
				bool bonus = Utils.executeRandomAction(SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerBonusarchers));
				return bonus ? 2 : 1;
			}
			return base.criticalMultiplier;
		}
	}

	public override Resistance[] upgradedResistances
	{
		get
		{
			// Builds a new array instead of changing the existing resistances, and applyUpgrades
			// then swaps it in.
			Resistance[] newResistance = new Resistance[resistances.Length];
			for (int i = 0; i < resistances.Length; i++)
			{
				newResistance[i] = resistances[i].multiply(SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerArmor));
			}
			return newResistance;
		}
	}

	protected void OnFadeOut()
	{
		// DestroyUnit is overridden below to only start a fade, so the real base removal is
		// reached from here.
		base.DestroyUnit ();
	}

	protected virtual void Awake()
	{
		// Runs before Start, so isOriginalyAllied is already set when Start begins.
		isOriginalyAllied = true;
	}

	protected void Start()
	{	
		base.Start ();
				
		InitHuman (UnitState.WaitingForOpponent);		
		isAllied = true;
		// The spawn position is the first rally point until setRallyPoint or teleportToRallyPoint
		// moves it.
		returnPoint_ = transform.position;
		waypointRadius = 5;

		FadeIn(3);
		mobsEffects_.playEffect(MobsEffects.EffectType.born);
		// Needs at least one wave with at least one division whose object has a Division
		// component.
		LookAt(WavesManager.instance.waves [0].divisions [0].GetComponent<Division> ().spawnPoint.transform.position);
	}
	
	public override void initWithTemplate(HumanBase template)
	{
		base.initWithTemplate(template);
		// Runs after the base copy, so the template's damage is replaced by its EasyPlay-adjusted
		// value.
		damage = EasyPlay.instance.easyPlayDamage(template.damage);
		rangedDamage = EasyPlay.instance.easyPlayDamage(template.rangedDamage);
		AlliedUnit allied = template as AlliedUnit;
		if (allied != null)
		{
			this.unitType = allied.unitType;
		}
	}

	public override void applyUpgrades ()
	{
		// Each call multiplies the current values again. With health 100 and a skill value of 1.2,
		// one call gives 120 and a second call gives 144.
		health = upgradedHealth;
		regeneration = upgradedRegeneration;
		armorignore = upgradedArmorignore;
		resistances = upgradedResistances;
	}

	private void returnToRallyPointNow()
	{
		changeState (UnitState.Run, true);
		// The old path is cleared so the rally point is the only destination left.
		ResetDestination();
		AddDestination(returnPoint_);
	}

	private void returnToRallyPoint()
	{	
		// During a fight, the run is deferred until the current animation completes.
		if (State == UnitState.Fight)
		{
			scheduleOnAnimationComplete((x) => {
				returnToRallyPointNow();
			});
		}
		else
		{
			returnToRallyPointNow();
		}
	}

	#region Communication

	public override void Bye (IUnitsCommunication sender)
	{	
		// Only reacts when the unit leaving is this unit's own target, and this check is made
		// before base.Bye runs.
		if (target == sender)
		{
			returnToRallyPoint();
		}
		base.Bye (sender);
	}

	public void setRallyPoint(Vector3 position)
	{
		returnPoint_ = position;
		dontTarget_ = true;
		stopFighting (returnToDutyFlag:true);
	}

	public void teleportToRallyPoint(Vector3 position)
	{
		returnPoint_ = position;
		this.transform.position = position;
		// Turning the NavMeshAgent off and on makes it pick up the new transform position instead
		// of its old spot on the mesh.
		navMeshAgent_.enabled = false;
  		navMeshAgent_.enabled = true;
		stopFighting(returnToDutyFlag:false);
		changeState(UnitState.WaitingForOpponent, true);
	}
		
	protected override void returnToDuty()
	{	
		returnToRallyPoint ();
	}
	#endregion
	
	protected override void OnDie()
	{	
		// Clears any pending deferred return to the rally point, so it cannot run after death.
		clearScheduledActions();
		changeState (UnitState.Die, true);
		tag = Tag.DeadAllied;
		DestroyUnit ();
	}

	public override int Damage(HumanBase sender, int amount, DamageType damageType = DamageType.Unresistable, DamageTypeExt damageTypeExt = DamageTypeExt.Default, float armorreduce = 0, bool isBlooded = true)
	{
		if (unitType == UnitType.Banshees)
		{
			// When a Banshee's roll succeeds, base.Damage is skipped entirely and no damage is
			// taken.
			bool bonus = Utils.executeRandomAction(SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerBonusbanshee));
			if (bonus)
				return health;
		}

		if (unitType == UnitType.DeathKnights && sender != null)
		{
			// DeathKnights send part of the raw hit back, computed before their own resistances
			// apply. A hit of 40 with a skill value of 0.25 sends 10. Because the sender is passed
			// as null, the reflected hit cannot itself be reflected.
			int damaged = (int) (amount * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerBonusknights));
			sender.Damage(null, damaged, damageType, damageTypeExt, armorreduce, isBlooded);
		}
		return base.Damage(sender, amount, damageType, damageTypeExt, armorreduce, isBlooded);
	}
	
	public override void DestroyUnit()
	{
		// The unit is only faded out here, and OnFadeOut then performs the base removal.
		FadeOut(3f);
	}
}
