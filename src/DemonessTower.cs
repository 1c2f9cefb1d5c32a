/*
 * Cast tower that also slows every enemy in range once per period through a coroutine started in
 * Start. tryToConvertEnemy, which CastTower.applyBuff calls for the convert ability, attempts the
 * charm.
 */
using UnityEngine;
using System.Collections;

public class DemonessTower : CastTower
{
	const float slowdownPeriod = 1;
	public float slowdownMod = 0.2f;
	public float weakEnemyConvertPercent = 0.95f;
	public float strongEnemyConvertPercent = 0.1f;

	/// <summary>
	/// For example, buffedTime 4 with a skill value of 1.5 gives a 6-second charm.
	/// </summary>
	public float upgradedCharmDuration {get{return buffedTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerBonusdemonessa);}}

	public void initWithTemplate(DemonessTower template)
	{
		base.initWithTemplate(template);
		
		slowdownMod = template.slowdownMod;
		weakEnemyConvertPercent = template.weakEnemyConvertPercent;
		strongEnemyConvertPercent = template.strongEnemyConvertPercent;
	}
	
	// Use this for initialization
	new protected void Start()
	{
		base.Start();
		StartCoroutine(applySlowdown());
	}

	/// <summary>
	/// Runs until the coroutine is stopped with its object. Each slow lasts one period, so an enemy
	/// that leaves range loses it within about a second.
	/// </summary>
	IEnumerator applySlowdown()
	{
		while(true)
		{
			UnitsLayer.instance.ApplyToAllInRadius(transform.position, upgradedRange, UnitsLayer.onlyEnemies, slowDownEnemy);
			yield return new WaitForSeconds(slowdownPeriod);
		}
	}
	
	private void slowDownEnemy(HumanBase enemy, float distance)
	{
		// Leaves an existing speed-down in place rather than replacing it with this one.
		if(!enemy.ContainsBuff(HumanEffect.EffectType.SpeedDownEffect))
		{
			enemy.AddBuff(new SpeedDownEffect(MobsEffects.EffectType.demonessSpeedDown, slowdownMod, slowdownPeriod));
		}
		target_ = null;
	}
	public void tryToConvertEnemy(HumanBase enemy)
	{
		ConvertToAlliedEffect convert = new ConvertToAlliedEffect(MobsEffects.EffectType.convert, weakEnemyConvertPercent, strongEnemyConvertPercent, upgradedCharmDuration);
		if (convert.checkEffectOnUnit(enemy))
			enemy.AddBuff(convert);
	}

}
