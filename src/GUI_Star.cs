/*
 * Plays a star's appearance. Start records the star's placed position and scale as its end state;
 * show then either tweens it there from primaryPosition and primaryScale over the given time or
 * finishes at once, and stopAnimate cuts a running tween short. Both paths of show end in
 * animateEnded, which clears isAnimate and invokes onCompleteAnim.
 */
using UnityEngine;
using System;

public class GUI_Star : MonoBehaviour {
    public Vector3 primaryPosition = Vector3.zero;
    public Vector3 primaryScale    = Vector3.one;
    public GameObject animEffect;

    /// <summary>
    /// End state read in Start from the scene placement; if show runs before Start, these are still
    /// zero.
    /// </summary>
    private Vector3 finalPosition;
    private Vector3 finalScale;

    private bool isAnimate = false;
    public Action onCompleteAnim;

    private GameObject animEffectGO = null;
	
    private void Start() {
        finalPosition = transform.position;
        finalScale = transform.localScale;
    }
	
    public void show(float delay, bool withAnimate = true){

        // Tells stopAnimate whether there is a tween to cut short.
        isAnimate = withAnimate;

        renderer.enabled = true;
        // Анимация для видимых панелей.
        if(withAnimate == true) {

            transform.localPosition  = primaryPosition;
            transform.localScale =  primaryScale;

            // Анимируем звезду
            iTween.ScaleTo(gameObject, iTween.Hash(    "scale", finalScale, "time", delay, "easetype", iTween.EaseType.linear, "ignoretimescale", true));
            // iTween sends "animateEnded" to this object when the move finishes, so the completion
            // callback fires only after the timed move.
            iTween.MoveTo (gameObject, iTween.Hash("position", finalPosition, "time", delay, "easetype", iTween.EaseType.linear, "ignoretimescale", true, "oncomplete", "animateEnded"));

            // Анимируем эффект зведы
            if(animEffect != null)
            {
                animEffectGO = Instantiate(animEffect) as GameObject;
				// The effect is placed one unit above the star's end position on y.
				Vector3 position = finalPosition+new Vector3(0f,1f,0f);
				animEffectGO.transform.position = position;
            }

        }
        else {
            animateEnded();
        }
    }

    public void stopAnimate() {
        if(isAnimate == true) {
            iTween.Stop (gameObject);
            // Snaps straight to the end state so a stopped star looks the same as a finished one.
            transform.position   = finalPosition; 
            transform.localScale = finalScale; 

			Destroy(animEffectGO);
        }
    }

    private void animateEnded() {
        isAnimate = false;
        if(onCompleteAnim != null) onCompleteAnim();
    }
}
