/*
 * Converts enemies near the landmark to allies for abilityTime seconds. After a 1.3 s wait,
 * recruitment scans once a second for units tagged Enemy that neither fly nor have ironWill.
 * convert tries each unit once per cast, and stop ends the loop through stop_.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LM_Greed : LandmarkAbility {
	private float endCastTime;
	
	private float startTime_;
	private bool stop_;
	
	public float abilityRadius = 100; 
	public float abilityTime = 10;
	public float weakEnemyChance = 0.9f;
	public float strongEnemyChance = 0.1f;
	
	private Landmark_Desert_2_3 currentLandmark; 
	
	private List<HumanBase> exceptionEnemies = new List<HumanBase>();
	
	public override bool isReady {
		get { return true; }
	}
    
	public override void execute() {
		currentLandmark = landmark.GetComponent<Landmark_Desert_2_3>();
		StartCoroutine(recruitment(abilityTime));
	}
    
	public override void stop() {
		base.stop();
		stop_ = true;
	}
    
	IEnumerator recruitment(float duration) {
		stop_ = false;
		onCast();
		
		yield return new WaitForSeconds(1.3f);
		
		startTime_ = Time.time;
		endCastTime = startTime_ + duration;
		
		// Cleared at the start of each cast, so units that resisted last time get a new try.
		exceptionEnemies.Clear();
		
		while (endCastTime > Time.time && !stop_) {
			UnitsLayer.instance.ApplyToAllInRadius(landmark.transform.position, abilityRadius,
				x => x.tag == "Enemy" && !x.isFlying && !x.ironWill, convert);
			yield return new WaitForSeconds(1);
		}
		
		onStopCast();
	}
	
	void convert( HumanBase enemy, float distance ) {
		if (
			!enemy.ContainsBuff(HumanEffect.EffectType.ConvertToAlliedEffect) && 
			!exceptionEnemies.Contains(enemy)
		) {
			// The effect lasts for the time left in the cast, so every conversion ends with it: a
			// unit caught 4 s into a 10 s cast gets 6 s.
			ConvertToAlliedEffect convertEffect = new ConvertToAlliedEffect(MobsEffects.EffectType.convert, weakEnemyChance, strongEnemyChance, endCastTime-Time.time);
			if ( convertEffect.checkEffectOnUnit(enemy) ) {
				enemy.AddBuff( convertEffect );
				
				if (currentLandmark) {
					currentLandmark.addGreedyEnemy();
				}
			} else {
				// A unit that fails the check is not tried again during this cast.
				exceptionEnemies.Add(enemy);
			}
		}
	}

}
