/*
 * Gives an enemy unit a timed ability: when timeToCast is true a caller runs castNow, which spawns
 * an optional effect and either summons mobs that follow the caster's route or applies a buff to
 * the caster or to every enemy or ally within castRadius. Start maps abilityType to the buff types
 * used by applyBuff and removeBuff and starts the cooldown.
 */
using System.Collections.Generic;
using UnityEngine;

public class MobsAbilities : MonoBehaviour
{
	
  public enum AbilityType
  {
    RegenerationAbility,
    SpeedUpAbility,
    ResistanceUpAbility,
    SummonAbility
  }
	
  public enum CastTarget{
    Enemies,
    Allies
  }
  public AbilityType abilityType;
	
  public float castDelay = 5.0f;
  public float castRadius = 80;
  public float buffedTime = 2.0f;
  public float abilityPower = 1.0f;
  public GameObject abilityEffect;
  public bool onSelfOnly;
  /// offset from center in 2d
  public Vector3[] castOffset = new Vector3[0];
  public CastTarget castTarget;
  public GameObject[] summonMob;
	
  HumanEffect.EffectType selectedHumanEffect_;
  MobsEffects.EffectType selectedMobsEffect_;
  float nextCastTime;
	
  public void setCastingTimer()
  {
    // Restarts the cooldown; timeToCast stays false for castDelay seconds after this.
    nextCastTime = Time.time + castDelay;
  }
	
  public virtual void initWithTemplate(MobsAbilities template){
    abilityType = template.abilityType;
    castDelay = template.castDelay;
    castRadius = template.castRadius;
    buffedTime = template.buffedTime;
    abilityEffect = template.abilityEffect;
    abilityPower = template.abilityPower;
    castTarget = template.castTarget;
    onSelfOnly = template.onSelfOnly;
    // Arrays are assigned by reference, so castOffset and summonMob are shared with the template.
    castOffset = template.castOffset;
    summonMob = template.summonMob;
  }
	
  // Use this for initialization
  void Start()
  {
    switch (abilityType){
    case AbilityType.RegenerationAbility:
      selectedHumanEffect_ = HumanEffect.EffectType.RegenerationEffect;
      selectedMobsEffect_ = MobsEffects.EffectType.regeneration;
      break;
    case AbilityType.SpeedUpAbility:
      selectedHumanEffect_ = HumanEffect.EffectType.SpeedUpEffect;
      selectedMobsEffect_ = MobsEffects.EffectType.speedup;
      break;
    case AbilityType.ResistanceUpAbility:
      selectedHumanEffect_ = HumanEffect.EffectType.ResistanceUpEffect;
      selectedMobsEffect_ = MobsEffects.EffectType.resistanceup;
      break;
    case AbilityType.SummonAbility:
      selectedHumanEffect_ = HumanEffect.EffectType.ResistanceUpEffect;
      selectedMobsEffect_ = MobsEffects.EffectType.resistanceup;
      break;
    }
    setCastingTimer();
  }
	

  public bool timeToCast()
  {
    return (nextCastTime < Time.time);
  }

  protected void applyBuff(HumanBase enemy, float distance)
  {
    // A unit that already has this buff type is skipped, so recasting adds no second copy. The
    // switch has no SummonAbility case, so that type adds no buff.
    if (!enemy.ContainsBuff(selectedHumanEffect_))
    {
      switch (abilityType)
      {
        case AbilityType.RegenerationAbility: enemy.AddBuff(new RegenerationEffect(selectedMobsEffect_, abilityPower, buffedTime)); break;
        case AbilityType.SpeedUpAbility: enemy.AddBuff(new SpeedUpEffect(selectedMobsEffect_, abilityPower, buffedTime)); break;
        case AbilityType.ResistanceUpAbility: enemy.AddBuff(new ResistanceUpEffect(selectedMobsEffect_, abilityPower, buffedTime)); break;
      }
    }
  }

  public virtual void castNow(int direction = 0)
  {
    // direction is one-based with 0 meaning none: 0 and 1 both use castOffset[0], 3 uses
    // castOffset[2], and an index past the array leaves the effect at the caster's position.
    direction--;
    if (direction < 0) direction = 0;

    GameObject effectObj = null;
    if (abilityEffect != null)
    {
      effectObj = Instantiate(abilityEffect, transform.position, transform.rotation) as GameObject;
      effectObj.transform.parent = transform;
      if (castOffset != null && castOffset.Length > 0 && castOffset.Length > direction)
      {
        effectObj.transform.localPosition = castOffset[direction];
      }
    }

    if (abilityType == AbilityType.SummonAbility)
    {
      for (int i = 0; i < summonMob.Length; i++)
      {
        Vector3 spawnPos = transform.position;
        if (castOffset != null && castOffset.Length > 0 && castOffset.Length > direction)
        {
            spawnPos += castOffset[direction];
        }
     
        // Each summoned unit spawns at the caster's position plus the directional offset, cannot
        // be targeted and takes the caster's ParentDivision.
        HumanBase enemy = UnitsLayer.instance.SpawnUnit(summonMob[i], spawnPos, false);
        enemy.cannotBeTarget = true;
        (enemy as EnemyBase).ParentDivision = GetComponent<EnemyBase>().ParentDivision;
        // Each unit gets its own copy of the caster's route, applied after a short delay by
        // setRoad.
        StartCoroutine(setRoad(enemy, GetComponent<HumanBase>().GetRouteCopy()));

        if (effectObj != null)
        {
          // The effect is moved onto each new unit in turn, so it ends up parented to the last one
          // summoned.
          effectObj.transform.parent = enemy.transform;
        }
      }
    }
    else
    {
      if (onSelfOnly)
      {
        applyBuff(GetComponent<HumanBase>(), 0);
      }
      else
      {
        if (castTarget == CastTarget.Enemies)
        {
          UnitsLayer.instance.ApplyToAllInRadius(transform.position, castRadius, UnitsLayer.liveEnemies, applyBuff);
        }
        else
        {
          UnitsLayer.instance.ApplyToAllInRadius(transform.position, castRadius, UnitsLayer.liveAllies, applyBuff);
        }
      }
    }
  }

  protected void removeBuff(HumanBase enemy)
  {
    if (enemy.ContainsBuff(selectedHumanEffect_))
    {
      enemy.RemoveBuffByType(selectedHumanEffect_);
    }
  }

  System.Collections.IEnumerator setRoad(HumanBase unit, Queue<Vector3>route)
  {
    // The null check after the wait covers a unit destroyed during the 0.2 seconds.
    yield return new WaitForSeconds(0.2f);
    if (unit != null)
    {
      Vector3[] roadVector = new Vector3[route.Count];
      // The count is read once because Dequeue shrinks the queue while it is copied into the
      // array.
      int routeCount = route.Count;
      for (int p = 0; p < routeCount; ++p)
      {
        roadVector[p] = route.Dequeue();
      }
      unit.RestoreRoute(roadVector);
      unit.State = HumanBase.UnitState.Run;
    }
  }
}
