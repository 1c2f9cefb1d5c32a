/*
 * Advances TheGame.scheduler once per frame by calling tickTack.
 */
using UnityEngine;

public class GameSchedulerHelper : MonoBehaviour {
	void Update () {
		TheGame.scheduler.tickTack ();
	}
}
