/*
 * Stuns every live footman enemy within stunRadius of stunPosition at the moment of casting, then
 * holds the ability in its cast state for stunDuration before ending it; enemies entering the area
 * later are not affected.
 */
using UnityEngine;
using System.Collections;

public class LM_Stun : LandmarkAbility
{
    public Transform stunPosition;

    public GameObject effect;

    public float stunDuration = 15.0f;
    public float stunRadius = 50.0f;


    override public bool isReady { get { return true; } }

    override public void execute()
    {
        base.execute();
        StartCoroutine(CastStun());
        stat_CastStun();
    }

    IEnumerator CastStun()
    {
        onCast();
        // Each caught enemy gets both the isParalyze flag and a ParalyzeEffect lasting
        // stunDuration.
        HumanBase[] enemies = UnitsLayer.instance.ApplyToAllInRadius(stunPosition.position, stunRadius, UnitsLayer.liveActualFootmanEnemies,
                                                                     delegate(HumanBase enemy, float radius)
                                                                     {
                                                                         enemy.isParalyze = true;
                                                                         enemy.AddBuff(new ParalyzeEffect(MobsEffects.EffectType.stun, stunDuration));
                                                                     }
                                                                    );
        if (effect != null)
        {
            // The effect is spawned at its prefab's own position, not at stunPosition.
            Instantiate(effect);
        }
        AudioManager.instance.playSound("landmarksSFX/Gong", gameObject, false, false, Vector3.zero);
        // The wait matches the stun length, so isCast stays true while enemies are stunned.
        yield return new WaitForSeconds(stunDuration);
        onStopCast();
    }

    protected virtual void stat_CastStun()
    {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.CastStun, 1);
    }
}
