/*
 * Replays a sprite animation every 1.5 s while the object is active. playEffect activates the
 * object and starts the loop unless it is already running. pauseEffect clears the flag and
 * deactivates the object, and Unity stops the object's coroutines on deactivation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_SkilltreeEffect : MonoBehaviour {
	private bool isAnimate;

	private PackedSprite effect_;

	private PackedSprite effect {
        get {
            if (effect_ == null) {
				effect_ = GetComponent<PackedSprite>();
            }

            return effect_;
        }
    }

	void OnEnable () {

	}

	void Start () {

	}

	public void playEffect(){
		gameObject.SetActive(true);
		// The flag prevents a second loop. pauseEffect has to clear it, because deactivation skips
		// the loop's exit line.
		if(!isAnimate){
			StartCoroutine(effectCoroutine());
		}
	}

	private IEnumerator effectCoroutine(){
		isAnimate = true;

		// The loop runs while either condition holds, so it ends when the object is deactivated.
		while(isAnimate || gameObject.activeSelf){
			effect.Hide(false);
			effect.PlayAnim(0);
			yield return new WaitForSeconds(1.5f);
		}

		isAnimate = false;
	}

	public void pauseEffect(){
		isAnimate = false;
		gameObject.SetActive(false);
	}
}
