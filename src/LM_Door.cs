/*
 * Adds additionalTime to the wait before the next wave through the landmark's Landmark_Desert_2_2
 * component, which must be present.
 */
using UnityEngine;
using System.Collections;

public class LM_Door : LandmarkAbility {
	public float additionalTime = 10f;
	
	public override bool isReady {
		get { return true; }
	}
	
	public override void execute() {
		StartCoroutine("closeDoor");
	}
	
	IEnumerator closeDoor() {
		landmark.GetComponent<Landmark_Desert_2_2>().addTimeToNextWave(additionalTime);
		yield return new WaitForSeconds(0f);
	}
}
