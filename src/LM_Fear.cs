/*
 * Fears units around a tapped road point. abilitySelected shows a range of castFearRadius around
 * this object and waits for one tap. onTap casts through the landmark, and one frame later
 * executeFear spawns the effect and gives every unit within fearRadius a FearEffect lasting
 * fearDuration.
 */
using UnityEngine;
using System.Collections;

public class LM_Fear : LandmarkAbility {
	public GameObject fearEffect;
	
	public float castFearRadius = 750;
	public float fearRadius = 20;
	public float fearDuration = 10;
	
	public override bool isReady {
		get { return true; }
	}
	
	protected override void Start() {
		base.Start();
		
		// Resets the CastFear counter to zero each time this component starts.
		StatisticsController.instance.clearOtherCounter(StatisticsController.Counters.CastFear);
	}
	
	public override void abilitySelected() {
		base.abilitySelected();
		GameSettings.instance.onTap += onTap;
		GUI_BuildMenu.instance.CaptureMenu();
		GUI_BuildMenu.instance.closeMenu(false);
		GUI_BuildMenu.instance.createRange(base.transform.position, castFearRadius);
	}
	
	public override void execute() {		
		onCast();
		onStopCast();
	}
	
	private void onTap(Vector3 position) {
		GameSettings.instance.onTap -= onTap;
		position.y = this.transform.position.y+5f;
		bool touchedOnRoad = NavigationSystem.instance.IsOnTheRoad( position);

		if(touchedOnRoad){
			landmark.castAbility(this); 	
			StartCoroutine(executeFear(position));
		}
		
		GUI_BuildMenu.instance.resetRange();	
		GUI_BuildMenu.instance.ReleaseMenu();
		GUI_BuildMenu.instance.closeMenu(false);
	}
	
	IEnumerator executeFear(Vector3 position) {
		yield return null;
		Instantiate(fearEffect, position, Quaternion.identity);

		// The predicate accepts every unit the layer passes to it, and the counter goes up once
		// for each unit feared.
		UnitsLayer.instance.ApplyToAllInRadius(position, fearRadius, arg => true, (enemy,radius) =>
		{
			enemy.AddBuff(new FearEffect(MobsEffects.EffectType.fear,1,1,fearDuration));
			stat_CheckAchieve();
		});
	}
	
	protected virtual void stat_CheckAchieve() {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.CastFear, 1);
	}

}
