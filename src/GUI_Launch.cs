/*
 * Splash coroutine: it fades out over logoFadeTime, holds for logoTime, fades back in over
 * logoFadeTime and then sends the main scene to the map. Each step waits in scaled seconds.
 */
using UnityEngine;
using System.Collections;


public class GUI_Launch : MonoBehaviour {

	public float logoFadeTime = 5;
	public float logoTime = 1;

	private IEnumerator Start() {
		
		Fader.instance.FadeOut(logoFadeTime);
		yield return new WaitForSeconds(logoFadeTime);
		
		yield return new WaitForSeconds(logoTime);
		
		Fader.instance.FadeIn(logoFadeTime, 1, iTween.EaseType.linear, false);
		yield return new WaitForSeconds(logoFadeTime);

		GUI_MainScene.instance.Map();
	}

}
