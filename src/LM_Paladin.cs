/*
 * Spawns a mob through the landmark, taken as a Landmark_Volcano_4_2.
 */
using UnityEngine;

public class LM_Paladin : LandmarkAbility {
	private Landmark_Volcano_4_2 landmarkCrypt_;
	
	private Landmark_Volcano_4_2 landmarkCrypt {
		get {
			// The as cast yields null for any other landmark type, and execute then throws.
			if (landmarkCrypt_ == null) {
				landmarkCrypt_ = landmark as Landmark_Volcano_4_2;
			}
			return landmarkCrypt_;
		}
	}
	
	public override bool isReady {
		get { return true;  }
	}
	public override void execute() {
		base.execute();
		
		landmarkCrypt.spawnMob();
	}
}
