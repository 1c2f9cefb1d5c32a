/*
 * Freezes the units that carry a WaterEffect when the cast starts, and lowers the river by one
 * unit for duration seconds before raising it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LM_Ice : LandmarkAbility {
    public float duration = 10.0f;
    public GameObject river;

    public override bool isReady
    {
        get { return true; }
    }

    public override void execute()
    {
        StartCoroutine("castAbility");	
		
		stat_CastFreeze();
    }

    private IEnumerator castAbility()
    {
        onCast();

        // Collected once, so units that enter the water later are not frozen.
        var enemies = UnitsLayer.instance.GetUnits(obj => obj.ContainsBuff(HumanEffect.EffectType.WaterEffect));
        
        foreach (var enemy in enemies)
        {
            enemy.isParalyze = true;
            enemy.AddBuff(new ParalyzeEffect(MobsEffects.EffectType.freeze, duration));
        }

        if (!!river)
        {
            river.transform.Translate(0, -1, 0);
        }

        yield return new WaitForSeconds(duration);

        foreach (var enemy in enemies)
        {
            // Unity's bool conversion is false for destroyed units, so only the surviving ones are
            // released.
            if (!!enemy)
            {
                enemy.isParalyze = false;
            }
        }

        if (!!river)
        {
            river.transform.Translate(0, 1, 0);
        }

        onStopCast();
    }
	
	protected virtual void stat_CastFreeze() {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.FreezeRiver, 1);
	}
}
