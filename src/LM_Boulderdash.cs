/*
 * Runs the inherited rain ability, then adds one to the CastVolcano counter.
 */
using UnityEngine;

public class LM_Boulderdash : LM_Rain  {
  	public override void execute(){
		base.execute(); 
		
		stat_CastVolcano();
	}
	
	protected virtual void stat_CastVolcano() {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.CastVolcano, 1);
	}
}
