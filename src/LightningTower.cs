/*
 * Tower that fires chain lightning instead of a projectile. Each shot resets the chain damage and
 * the list of enemies already hit. It then recursively hits the target and jumps to the nearest
 * unhit enemy within lightningNextStepRadius. Damage is multiplied by lightningNextStepDmgPercent
 * after each hit, and at most lightningSteps enemies are struck.
 */
using UnityEngine;
using System.Collections.Generic;

public class LightningTower : DamageTower
{
	public GameObject chainLightningEffect;

	public int lightningSteps;
	public float lightningNextStepDmgPercent;
	public float lightningNextStepRadius;

	/// <summary>
	/// Damage for the next hit in the current chain; it shrinks after every hit.
	/// </summary>
	DamageRange localDamage;
	/// <summary>
	/// Enemies already hit in the current chain, excluded from the next-jump search.
	/// </summary>
	List<HumanBase> damagedHumans = new List<HumanBase>();

	public void initWithTemplate(LightningTower template)
	{
		chainLightningEffect = template.chainLightningEffect;
		lightningSteps = template.lightningSteps;
		lightningNextStepDmgPercent = template.lightningNextStepDmgPercent;
		lightningNextStepRadius = template.lightningNextStepRadius;

		base.initWithTemplate(template);
	}

	public override int upgradedRange	
	{   
		// Range is scaled by the mortar-radius skill value and truncated to int.
		get {	return (int)(this.Range * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerRadius));} 
	}

	protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition) 
	{
		localDamage = upgradedDamage;
		damagedHumans.Clear();

		spawnNextSegment(startPosition, targetPosition, target_, lightningSteps);

		// Returns null because the chain deals its damage directly rather than through a
		// projectile.
		return null;
	}

	protected void spawnNextSegment(Vector3 startPosition, Vector3 endPosition, HumanBase currentEnemy, int segmentCounter)
	{
		var nextStartPoint = endPosition;

		if (currentEnemy != null)
		{
			var creature = currentEnemy.GetComponentInChildren<SuperSprite>();
			// The chain links to the centre of the enemy's current sprite, not to its transform
			// position.
			var center = creature.CurrentSprite.transform.position + creature.CurrentSprite.GetCenterPoint();
			nextStartPoint = center;
		}

		var lightningEffect = spawnParticle(startPosition, nextStartPoint);

		if (lightningEffect != null)
		{
			if (currentEnemy != null)
			{
				// The object returned by spawnParticle is the hit particle; it is parented to the
				// enemy so it follows it.
				lightningEffect.transform.parent = currentEnemy.transform;
				lightningEffect.transform.localPosition = Vector3.zero;
			}
			else
				lightningEffect.transform.position = nextStartPoint;
		}

		if (currentEnemy != null)
		{
			// No source unit is passed, and the mortar bonus-lightning skill value is used as
			// armor ignore.
			currentEnemy.Damage(null, (int)localDamage, damageType, damageTypeExtended, SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerBonuslightning), true);
			// For example, localDamage 100 with a percent of 0.5 deals 100, then 50, then 25 along
			// three enemies.
			localDamage *= lightningNextStepDmgPercent;

			damagedHumans.Add(currentEnemy);
		}

		// The search is centred on endPosition, the enemy's transform, and skips everyone already
		// hit.
		var human = UnitsLayer.instance.GetNearestInRadius(endPosition, lightningNextStepRadius, UnitsLayer.onlyEnemies, 
			damagedHumans.ToArray());

		// segmentCounter counts the hits left including this one, so lightningSteps 3 allows three
		// enemies and 1 allows only the target.
		if (human != null && (segmentCounter - 1) > 0)
			spawnNextSegment(nextStartPoint, human.transform.position, human, segmentCounter - 1);
	}

	private GameObject spawnParticle(Vector3 startPosition, Vector3 endPosition)
	{
		var obj = Instantiate(chainLightningEffect, startPosition, Quaternion.identity) as GameObject;

		GameObject	hit	= null;
		if (hitParticle != null)
			hit = Instantiate(hitParticle, startPosition, Quaternion.identity) as GameObject;

		if (obj != null)
		{
			obj.transform.parent	= this.transform;
			// The direction is taken on the ground plane; atan2(x, z) gives the yaw, and 135
			// degrees is added to align the effect.
			var	dir = Utils.To2D(endPosition - startPosition);
			var angle = Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg;
			obj.transform.Rotate(0, Utils.NormalizeDegrees(angle + 135), 0);

			var	rend = obj.GetComponent<ParticleSystemRenderer>();
			if (rend)
				rend.lengthScale = dir.magnitude / 10;
		}

		// Only the hit particle is returned; the chain effect stays parented to the tower.
		if (hit != null)
			return hit;

		return null;
	}
}
