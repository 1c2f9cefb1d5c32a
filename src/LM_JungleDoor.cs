/*
 * Adds additionalTime before the next wave through the landmark's Landmark_Jungle_5_3 component
 * and plays the lever sound; the coroutine ends on its first step.
 */
using UnityEngine;
using System.Collections;

public class LM_JungleDoor : LandmarkAbility {
    public float additionalTime = 10f;
	
	public override bool isReady {
		get { return true; }
	}
	
	public override void execute() {
		StartCoroutine(closeDoor());
	}

    private IEnumerator closeDoor() {
        landmark.GetComponent<Landmark_Jungle_5_3>().addTimeToNextWave(additionalTime);
        AudioManager.instance.playSound("landmarksSFX/JungleLever", gameObject);
        yield break;
    }	
}
