/*
 * Player ability that adds a ConvertToEnemyEffect to each allied unit within 50 units of the road
 * point under the mouse, but only once the time in delay has passed.
 */
using UnityEngine;

public class ConvertToEnemy : Ability {
	protected override string abilityName {
		get {
			return "ConvertToEnemy";	
		}
	}
	
	protected override bool isContinuous {
		get {
			return false;
		}
	}
	
	public override bool isReady {
		get { return Time.time > delay; }
	}
	
	private void convert(HumanBase unit, float distance) {
		unit.AddBuff(new ConvertToEnemyEffect( null, 5));
	}
    
	public override void execute() {
		// if can't cast (cooldown)...
		if (!isReady) {
			return;
		}
		
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		RaycastHit hit;
		// Only the road layer is tested, up to 1000 units away; a miss casts nothing.
		if (Physics.Raycast(ray, out hit, 1000, (int)GameSettings.instance.roadLayer)) {
			UnitsLayer.instance.ApplyToAllInRadius(hit.point, 50, UnitsLayer.onlyAlied, convert);
		}
	}
}
