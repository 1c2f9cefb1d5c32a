/*
 * Scrolls the credits text along z once each time the object is enabled, then returns to the map.
 * Awake records the start position and the lowest local z among all descendants. OnEnable resets
 * the text and tweens it forward by that depth at moveSpeed after moveDelay. Both the tween's end
 * and the back button go to CloseCredits.
 */
using System;
using UnityEngine;

public class GUI_Credits : MonoBehaviour
{
    private Transform creditsStrings_;
    
    private Transform creditsStrings {
    	get {
    		if(creditsStrings_ == null)
    			creditsStrings_ = transform.FindChild("CreditsStrings");
    		return creditsStrings_;
    	}
    }

    private Vector3 creditsInitialPosition = Vector3.zero;
    /// <summary>
    /// Starts at 0, so only negative depths count. Example: the deepest line at z -400 gives a
    /// scroll of 400.
    /// </summary>
    private float creditsMinPosition;
    public float moveSpeed = 20;
    public float moveDelay = 2.5f;

    void Awake()
    {
        creditsInitialPosition = creditsStrings.transform.position;

        Utils.applyToAllObjectsRecursively(creditsStrings, (obj) =>
        {
            if (obj.transform.localPosition.z < creditsMinPosition)
            {
                creditsMinPosition = obj.transform.localPosition.z;
            }
        });
    }

    void OnEnable()
    {
        creditsStrings.transform.position = creditsInitialPosition;
        // iTween calls onMoveEnd by name on this gameObject when the move ends.
        iTween.MoveTo(creditsStrings.gameObject, iTween.Hash("position", creditsInitialPosition + new Vector3(0, 0, Mathf.Abs(creditsMinPosition)),
            "speed", moveSpeed, "delay", moveDelay, "easetype", iTween.EaseType.linear, "oncomplete", "onMoveEnd", "oncompletetarget", gameObject));
		BackButton.instance.isEnable = true;
        BackButton.instance.Subscribe(CloseCredits);
    }

    void onMoveEnd()
    {
        CloseCredits();
    }

    /// <summary>
    /// Stops the tween so a close triggered by the back button doesn't fire onMoveEnd later.
    /// </summary>
    void CloseCredits()
    {
        GUI_MainScene.instance.Map();
        iTween.Stop(creditsStrings.gameObject);
        BackButton.instance.Unsubscribe();
    }

}
