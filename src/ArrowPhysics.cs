/*
 * Moves a tower projectile and resolves what happens when it lands. fire sends it along a
 * three-point iTween path, and at the end iTween calls projectileHit, which picks a hit routine by
 * type. Arrows hit one target, ice and poison add a chance of freeze or damage over time, and
 * mortar and napalm damage every enemy in a radius. The hit routines spawn the hit particle, play
 * the sound and hide the projectile, which can fade out before it goes back to its pool or is
 * destroyed. The tuning properties are read when the path ends, so they must be set before fire.
 */
using UnityEngine;
using System;
using System.Collections;

public class ArrowPhysics : MonoBehaviour {
	
	/// <summary>
	/// projectileHit uses this to choose the hit routine; Napalm shares the mortar area routine and
	/// differs only in the component that createHitParticle attaches.
	/// </summary>
	public enum ProjectileType
	{
		Arrow,
		IceProjectile,
		PoisonProjectile,
		NapalmProjectile,
		MortarProjectile,
	}
	
	/// <summary>
	/// A snapshot of the one field, fade, that createMemento and loadMemento copy out and back.
	/// </summary>
	public struct Memento
	{
		public bool fade; 
	}
	
	/// <summary>
	/// Sets the alpha. iTween.
	/// </summary>
	/// <param name='newAlpha'>
	/// New alpha.
	/// </param>
	public void setAlpha(float newAlpha)
	{
		// iTween invokes this by name through "onupdate" in Start and hideArrow, so the renderer's
		// material must expose a _Color property.
		Color c = gameObject.renderer.material.GetColor("_Color");
		c.a = newAlpha;
		gameObject.renderer.material.SetColor("_Color", c);
	}
	
	Action<GameObject> onProjectileHit_;
	public ProjectileType type {get; set;}
	public TowerBase parentTower { get; set; }
	
	/// <summary>
	/// Decides whether hideArrow fades over one second before recycling or recycles at once;
	/// initWithTemplate and the memento copy it.
	/// </summary>
	public bool fade;
	public bool oneshot { get; set; }
	public float armorIgnore { get; set; }
	public DamageRange damage {get; set;}
	public HumanBase.DamageType damageType {get; set;}
	public HumanBase.DamageTypeExt damageTypeExtended {get; set;}	
	public float aoeDamageMinPercent { get; set; }
	public string hitSound { get; set; }
	public GameObject hitParticle { get; set; }
	public float specialEventProbability { get; set; }
	public float specialEventDuration { get; set; }
	public float damageRadius { get; set; }
	public float stunChance { get; set; }
	public float stunDuration { get; set; }	
	public DamageRange napalmDamage { get; set; }
	public HumanBase.DamageType napalmDmgType { get; set; }
	public float napalmRadius { get; set; }
	public float napalmDuration { get; set; }
	public DamageRange poisonDamage { get; set; }
	public HumanBase.DamageType poisonDamageType { get; set; }
	public float slowEffectDuration { get; set; }
	public float slowEffectPower { get; set; }
	public float teleportEffectDistance { get; set; }
	
	public void init()
	{
			
	}

	public void initWithTemplate(ArrowPhysics template)
	{
		fade = template.fade;
	}
	
	void recycle()
	{
		// Pooled projectiles return to their ObjectFromPool and others are destroyed; hideArrow's
		// fade also reaches this method by name as its oncomplete.
		ObjectFromPool pooledObject = GetComponent<ObjectFromPool>();
		if(pooledObject != null)
			pooledObject.recycle();
		else
        	Destroy(gameObject);	
	}
	
	void Start()
	{
		// Fades a new projectile in from fully transparent to opaque over one second.
		if(gameObject.renderer != null)
		{
			iTween.ValueTo(gameObject, iTween.Hash(
						  "from", 0.0f, 
						  "to", 1.0f,
						  "time", 1.0f, 
						  "easetype", "linear",
						  "onupdate", "setAlpha"
					 ));
		}
	}
	
	void Update()
	{
	}
	
	protected HumanBase target_;
	public void fire(Vector3 startPosition, Vector3 realTargetPosition, float arrowSpeed, float arrowHeight, HumanBase target)
	{		
		// The hit routines read this stored target; projectileHitArrow clears it when the shot
		// kills, which blocks the ice and poison follow-ups.
		target_ = target;
		
		// The end point takes the target's x and z but keeps the start height. For example, start
		// (0,2,0), target (4,0,0) and height 1 give end (4,2,0), a midpoint of (2,2,0) and an apex
		// of (2,3,0.5).
		Vector3 startPointOnGround = new Vector3(realTargetPosition.x, startPosition.y, realTargetPosition.z);
		
		
		// по нижней параболе
		Vector3 highestPoint = (startPointOnGround - startPosition) * 0.5f + startPosition;
		highestPoint.z += arrowHeight / 2;
		highestPoint.y += arrowHeight;
		
		
		
		Vector3[] path = new Vector3[] { startPosition, highestPoint, startPointOnGround};
		
		// When the path completes, projectileHit runs on this object and receives the object
		// itself, so the hit routines get projectile == gameObject.
		Hashtable moveToArgs = new Hashtable()
		{
			{"path", path},
			{"speed", arrowSpeed},
			{"orienttopath", true},
			{"easetype", iTween.EaseType.linear},			
			{"oncomplete", "projectileHit"}, 
			{"oncompletetarget", gameObject}, 
			{"oncompleteparams", gameObject}
		};
		
		iTween.MoveTo(gameObject, moveToArgs);
	}
	
	protected virtual void projectileHitArrow(GameObject projectile)
	{
		if(target_ != null)
		{
			EnemyBase enemyBase = target_.GetComponent<EnemyBase>();
			// A oneshot kills outright; otherwise the target is dropped when Damage returns zero,
			// and follow-up effects apply only while its health stays positive.
			if(oneshot)
			{
				enemyBase.kill(); 
				target_ = null;
				OnAttackFinished();
			}
			else if(enemyBase.Damage(null, (int)damage, damageType, damageTypeExtended, armorIgnore) == 0)
			{
				target_ = null;
				OnAttackFinished();
			}
			if(enemyBase.health > 0)
			{
				applyAdditionalEffects(enemyBase);
			}
		}
		createHitParticle(projectile);
		if(hitSound != null) playSound(hitSound);
		
		ArrowPhysics arrow = projectile.GetComponent<ArrowPhysics>();
		if(arrow != null)
		{
			arrow.hideArrow();
		}
	}
	
	protected virtual void projectileHitMortar(GameObject projectile)
	{
		// Every Tag.Enemy unit inside the radius around the impact point gets applyMortarDamage
		// with its own distance.
		UnitsLayer.instance.ApplyToAllInRadius(projectile.transform.position, damageRadius, UnitsLayer.onlyEnemies, applyMortarDamage);
		createHitParticle(projectile);
		if(hitSound != null) playSound(hitSound);

		ArrowPhysics arrow = projectile.GetComponent<ArrowPhysics>();
		if(arrow != null)
		{
			arrow.hideArrow();
		}
	}
	
	protected virtual void projectileHitIce(GameObject projectile)
	{
		projectileHitArrow(projectile);
		
		// Freezes only on a roll at or below specialEventProbability, and only if the arrow hit
		// left a target that is not dying, not flying and not already paralyzed.
		if(UnityEngine.Random.Range(0f, 1f) <= specialEventProbability && target_ != null && target_.State != HumanBase.UnitState.Die && !target_.isFlying && !target_.ContainsBuff(HumanEffect.EffectType.ParalyzeEffect))
		{
			target_.AddBuff(new ParalyzeEffect(MobsEffects.EffectType.freeze, specialEventDuration));
		}
	}
	
	protected virtual void projectileHitPoison(GameObject projectile)
	{
		projectileHitArrow(projectile);
		
		// Poison applies only if the target is still held after the arrow hit and still has
		// health.
		if(UnityEngine.Random.Range(0f, 1f) <= specialEventProbability && target_ != null && target_.health > 0)
		{
			target_.AddBuff(new DotDamage(MobsEffects.EffectType.poison,
				HumanEffect.EffectType.PoisonTowerEffect,
				poisonDamage, poisonDamageType, specialEventDuration));
		}
		
	}
	
	protected virtual void projectileHit(UnityEngine.Object parameter)
	{
		GameObject projectile = parameter as GameObject;
		// Napalm shares the mortar routine; its burning area comes from createHitParticle.
		if(type == ProjectileType.Arrow)
		{
			projectileHitArrow(projectile);
		}
		else if(type == ProjectileType.MortarProjectile)
		{
			projectileHitMortar(projectile);
		}
		else if(type == ProjectileType.IceProjectile)
		{
			projectileHitIce(projectile);
		}
		else if(type == ProjectileType.PoisonProjectile)
		{
			projectileHitPoison(projectile);
		}
		else if(type == ProjectileType.NapalmProjectile)
		{
			projectileHitMortar(projectile);
		}
	}
	
	
	
	protected virtual GameObject createHitParticle(GameObject projectile)
    {
        GameObject ps = null;
        // Returns null when no hitParticle is set; otherwise the clone sits at the projectile's
        // position.
        if (hitParticle != null)
        {
            GameObject clone = Instantiate(hitParticle, projectile.transform.position, Quaternion.identity) as GameObject;
            ps = clone;
        }
		
		
		if(type == ProjectileType.NapalmProjectile)
		{
			// Napalm settings move onto the spawned particle object as a Napalm component.
			Napalm napalm = ps.AddComponent<Napalm>();
			napalm.damage = napalmDamage;
			napalm.damageType = napalmDmgType;
			napalm.duration = napalmDuration;
			napalm.radius = napalmRadius;
		}
		
        return ps;
    }

	protected void applyMortarDamage(HumanBase human, float distance)
	{
		// Damage falls off linearly with distance but never below the floor. For example, radius
		// 2, distance 0.5, damage 100 and aoeDamageMinPercent 0.3 give factor 0.75, so 75 against
		// a minimum of 30. A factor at or below zero drops to the minimum.
		float factor = 1 - distance / damageRadius;
		
		int realDamage = Mathf.FloorToInt(damage * factor);
		int minDamage = Mathf.FloorToInt(damage * aoeDamageMinPercent);
		if(realDamage < minDamage) realDamage = minDamage;
		
		
		// A stun is rolled only when Damage returns a positive value and the roll falls below
		// stunChance.
		if(human.Damage(null, realDamage, damageType, damageTypeExtended) > 0 
			&& UnityEngine.Random.Range(0f, 1f) < stunChance)
		{
			human.AddBuff(new ParalyzeEffect(MobsEffects.EffectType.stun, stunDuration));
		}
		
		if(human.health > 0)
		{
			applyAdditionalEffects(human);
		}
	}
	
	protected virtual void applyAdditionalEffects(HumanBase human)
	{
		// A slow is added only with a positive duration, a power other than 0 or 1, and no slow
		// already on the unit, so slows never stack.
		if(slowEffectDuration > 0 && slowEffectPower != 1f && slowEffectPower !=0
			&& !human.ContainsBuff(HumanEffect.EffectType.SpeedDownEffect))
		{
			human.AddBuff(new SpeedDownEffect(MobsEffects.EffectType.speeddown, slowEffectPower, slowEffectDuration));
		}
		
		if(teleportEffectDistance > 0)
		{
			// A positive distance hands the unit to UnitsLayer.teleportUnit, which fades it out,
			// moves it and fades it back in.
			UnitsLayer.instance.teleportUnit(human, teleportEffectDistance);
		}
	}
	
	public void hideArrow()
	{
		// With fade set and a renderer present, recycling waits for the one-second fade; with fade
		// set but no renderer, nothing happens here.
		if(fade)
		{
			if(gameObject.renderer != null)
			{
				iTween.ValueTo(gameObject, iTween.Hash(
						  "from", 1.0f, 
						  "to", 0.0f,
						  "time", 1.0f, 
						  "easetype", "linear",
						  "onupdate", "setAlpha",
						  "oncomplete", "recycle"
					 ));
			}
		}
		else
		{			
			recycle();
		}
	}
	
	public Memento createMemento()
	{
		return new Memento() { fade = this.fade };
	}
	
	public void loadMemento(Memento mem)
	{
		fade = mem.fade;
	}
	
	protected virtual void OnAttackFinished()
	{
		if(parentTower != null)
		{
		}
	}
	
	public void playSound(string audioClip)
    {
		// The clip plays at the projectile's current position.
		AudioManager.instance.playSound(audioClip, null, false, false, transform.position);
    }
}
