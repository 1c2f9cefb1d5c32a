/*
 * Removes the landmark: its collider is disabled at once and its GameObject destroyed destroyTime
 * seconds later. The MeltPlaceholder counter goes up when the cast starts.
 */
using UnityEngine;
using System.Collections;

public class LM_Hurricane : LandmarkAbility {
	public float destroyTime = 1; 

	public override bool isReady {
		get { return true; }
	}
	public override void execute() {
		base.execute();
		StartCoroutine("destroyDrift");		
		stat_MeltPlaceholder();
	}
	
	IEnumerator destroyDrift () {		
		landmark.collider.enabled = false;
		yield return new WaitForSeconds(destroyTime);
		Destroy(landmark.gameObject);
	}
	
	protected virtual void stat_MeltPlaceholder() {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.MeltPlaceholder, 1);
	}
	
}
