/*
 * Allied unit that, after each hit, may put its target in fear. Each enemy gets only one attempt.
 */
using UnityEngine;
using System.Collections.Generic;

public class Banshee : AlliedUnit
{
	public float fearTime = 5;
	public float weakEnemyFearPercent = 0.95f;
	public float strongEnemyFearPercent = 0.05f;
	/// <summary>
	/// Enemies already tried, kept for the unit's whole life, so a failed fear roll on an enemy is
	/// never retried.
	/// </summary>
	private List<HumanBase> nonFearedEnemies = new List<HumanBase>();
	
	public void initWithTemplate(Banshee template)
	{
		base.initWithTemplate(template);
		
		fearTime = template.fearTime;
		weakEnemyFearPercent = template.weakEnemyFearPercent;
		strongEnemyFearPercent = template.strongEnemyFearPercent;
	}
	
	
	// Use this for initialization
	new protected void Start()
	{
		base.Start();
	}
		
	public override void dealDamage()
	{
		base.dealDamage();
		// Tries only live targets not tried before; FearEffect.checkEffectOnUnit decides success
		// using the weak and strong percents.
		if (target != null && target.health > 0 && !nonFearedEnemies.Contains(target)){
			nonFearedEnemies.Add(target);
			FearEffect fear = new FearEffect(MobsEffects.EffectType.fear, weakEnemyFearPercent, strongEnemyFearPercent, fearTime);
			if (fear.checkEffectOnUnit(target))
				target.AddBuff(fear);
		}
	}
}
