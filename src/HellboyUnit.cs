/*
 * Summoned allied unit whose damage, critical and armor-ignore stats come from skill-tree values,
 * not from an upgrade step of its own. On Start it plays its birth animation and effect, fades in
 * and turns to face the first wave's spawn point. A quarter second later a coroutine damages every
 * live enemy within bornDamageRadius. Once the birth animation ends it switches to waiting for an
 * opponent. Fight animations alternate between two variants, and killing a target named "Mage"
 * completes an achievement.
 */
using UnityEngine;
using System.Collections;

public class HellboyUnit : AlliedUnit
{
	/// <summary>
	/// The same period delays the birth damage and times the fade-out in DestroyUnit.
	/// </summary>
	private const float hellboyFadeOutPeriod = 0.25f;

	public DamageRange bornDamage;
	public int bornDamageRadius = 10;

	public override DamageRange upgradedDamage
	{
		// Base damage is scaled by multiplying it with the skill value.
		get	{	return this.damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyDamage);	}
	}

	public virtual DamageRange upgradedBornDamage
	{
		get
		{	return this.bornDamage + SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboySummondamage);	}
	}

	public override float criticalDamageChance
	{
		get	{	return SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyCritchance);	}
	}

	public override float criticalMultiplier
	{
		get
		{
			// The roll happens on every read, so each hit gets its own critical check; with a
			// chance of 0 the result is always 1.
			return Random.Range(0.0f, 1.0f) < criticalDamageChance ? 
				SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyCritpower) : 1.0f;
		}
	}

	public override float upgradedArmorignore
	{
		get	{	return SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyArmorignor);	}
	}

	public virtual void initWithTemplate(HellboyUnit template)
	{
		// Copied through the DamageRange constructor before the base initialisation runs.
		this.bornDamage = new DamageRange(template.bornDamage);
		this.bornDamageRadius = template.bornDamageRadius;

		base.initWithTemplate((HumanBase)template);
	}

	/// <summary>
	/// The empty body means no upgrade step runs for this unit; its upgraded values come from the
	/// properties above.
	/// </summary>
	public override void applyUpgrades()
	{
	}

	void 	Start () 
	{
		HumanBaseStart();

		tag	= Tag.Allied;
		InitHuman(UnitState.Born);

		isAllied			= true;

		// Runs once the Born animation completes, leaving the unit waiting for an opponent and
		// rotated to 230.
		scheduleOnAnimationComplete((x) =>	
		{
			changeState(UnitState.WaitingForOpponent, true);
			RotateUnit(230, false);
		});

		returnPoint_ = transform.position;
		waypointRadius = 10.0f;

		FadeIn(3.0f);
		mobsEffects_.playEffect(MobsEffects.EffectType.born);
		StartCoroutine("damageOnBorn");

		LookAt(WavesManager.instance.waves[0].divisions[0].GetComponent<Division>().spawnPoint.transform.position);

		AudioManager.instance.playSound("voiceoversSFX/UnitsHellboySpawn", gameObject, false, false, default(Vector3));
	}

	private IEnumerator damageOnBorn()
	{
		yield return new WaitForSeconds(hellboyFadeOutPeriod);
		UnitsLayer.instance.ApplyToAllInRadius(transform.position, bornDamageRadius, UnitsLayer.liveEnemies, 
			applyDamageOnBorn);
	}

	private void applyDamageOnBorn(HumanBase enemy, float distance)
	{
		// The critical roll is made separately for each enemy caught in the birth blast.
		enemy.Damage(this, (int)(upgradedBornDamage * criticalMultiplier), damageType, damageTypeExtended, upgradedArmorignore, true);
	}

	public override void PlayAnimation(string state, int frame = 0)
	{
		var	statePrefix	= state;
		if (state == "Fight")
		{
			// Random.Range with int bounds excludes the upper bound, so r is 0 or 1, giving
			// "Fight" or "FightB".
			var	r	= Random.Range(0, 2);
			statePrefix = (r == 0 ? state : state + ((char)('A' + r)).ToString());
			
			if (Utils.executeRandomAction(10))
				AudioManager.instance.playSound("voiceoversSFX/UnitsHellboyFight", gameObject, false, false, default(Vector3));
		}

		base.PlayAnimation(statePrefix, frame);
	}

	public override void dealDamage()
	{
		// The name is read before base.dealDamage because the check below treats a null target
		// after that call as a kill and still needs the old name.
		var name = string.Empty;
		if (target != null)
			name = target.name;

		base.dealDamage();

		if (target == null && name == "Mage")
			stat_KillMage();
	}

	public override void DestroyUnit()
	{
		if (mobsEffects_ != null)
			mobsEffects_.playEffect(MobsEffects.EffectType.die);

		FadeOut(hellboyFadeOutPeriod);

		AudioManager.instance.playSound("voiceoversSFX/UnitsHellboyHide", gameObject, false, false, default(Vector3));
	}

	protected virtual void stat_KillMage()
	{
		Achievements.instance.completeAchieve("HellboyVSMage");
	}
}
