/*
 * Mortar tower whose projectile also leaves napalm. It reuses the mortar projectile setup, then
 * adds the burn damage, damage type, radius and duration and retags the projectile as napalm.
 */
using UnityEngine;

public class NapalmTower : MortarTower
{
	public DamageRange napalmDamage;
	public HumanBase.DamageType napalmDmgType = HumanBase.DamageType.Unresistable;
	public float napalmRadius = 30.0f;
	public float napalmDuration = 3.0f;

	public void initWithTemplate(NapalmTower template)
	{
		// The mortar fields are copied first, then the napalm ones.
		base.initWithTemplate(template);
		napalmDamage = template.napalmDamage;
		napalmDmgType = template.napalmDmgType;
		napalmRadius = template.napalmRadius;
		napalmDuration = template.napalmDuration;
	}

	protected override GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition)
	{
		var obj = base.spawnArrow(startPosition, targetPosition);
		var comp = obj.GetComponent<ArrowPhysics>();
		comp.napalmDamage = napalmDamage;
		comp.napalmDmgType = napalmDmgType;
		comp.napalmRadius = napalmRadius;
		// Burn time is scaled by the napalm skill value; for example, 3.0 seconds times 1.5 gives
		// 4.5.
		comp.napalmDuration = napalmDuration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerBonusnapalm);

		// This replaces the mortar type set by the base call.
		comp.type = ArrowPhysics.ProjectileType.NapalmProjectile;
		
		return obj;
	}
}
