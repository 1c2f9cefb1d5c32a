/*
 * Magic tower whose projectiles can freeze: each spawned projectile is tagged as ice and given
 * icePercent as its chance and iceDuration scaled by the mage bonus-ice skill value as its
 * duration.
 */
using UnityEngine;

public class IceMageTower : DamageTower
{
	public float iceDuration = 3.0f;
	public float icePercent = 0.75f;

	public float upgradedIceDuration	
	{   
		get {	return this.iceDuration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerBonusice);}
	}

	public void initWithTemplate(IceMageTower template)
	{
		base.initWithTemplate(template);
		this.iceDuration = template.iceDuration;
		this.icePercent = template.icePercent;
	}

	protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition)
	{
		var obj = base.spawnArrow(startPosition, targetPosition);
		var comp = obj.GetComponent<ArrowPhysics>();
		// This is the same value as upgradedIceDuration. For example, 3.0 seconds with a skill
		// value of 1.5 gives 4.5.
		comp.specialEventDuration = iceDuration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MagetowerBonusice);
		comp.specialEventProbability = icePercent;

		comp.type = ArrowPhysics.ProjectileType.IceProjectile;

		return obj;
	}
}
