/*
 * Pop-up icon for a tip. It scales in on Awake and becomes Open when that tween ends; when
 * clicked, it passes its tip to onClick, then scales out and destroys itself. Clicks on all icons
 * are throttled together through a shared real-time stamp.
 */
using System;
using UnityEngine;

public class GUI_TipIcon : MonoBehaviour
{
	public enum IconState
	{
		Opened,
		Open,
		Closed
	}
	
	public event Action<GUI_TipIcon> onDestroy;
    /// <summary>
    /// Holds Opened, the enum default, until the scale-in tween calls shown.
    /// </summary>
    public IconState state;
    public Action<Tips.Tip> onClick;

	[HideInInspector]public float firstZPos;
    public float verticalIndent = -70;
    public float scaleTime = 0.5f;
    public Tips.Tip tip;

    private const float clickDelay = 1; // задержка между переходами в тултипах
    /// <summary>
    /// Shared by all icons, so a click on one blocks clicks on the others for clickDelay seconds.
    /// </summary>
    private static float iconLastClick = 0;

    void Awake() {
        firstZPos = transform.position.z;
        transform.localScale = Vector3.zero;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", scaleTime, "oncomplete", "shown", "ignoretimescale", true));

        AudioManager.instance.playSound("uiSFX/uiTipsPopup", gameObject, false, true);
    }

    void shown() {
        state = IconState.Open;
    }

    void showTip() {
        // Real time is unaffected by time scale: a click at 10.0 is accepted, one at 10.6 is
        // ignored and one at 11.0 is accepted.
        if (Time.realtimeSinceStartup < iconLastClick + clickDelay) return;
        iconLastClick = Time.realtimeSinceStartup;

		if(onClick != null) onClick(tip);
		// Cleared so the tip is delivered at most once.
		onClick = null;
        close();
    }

    public void close() {
        state = IconState.Closed;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", scaleTime, "oncomplete", "destroyThis", "ignoretimescale", true));
		// onDestroy fires as closing begins, before the object is destroyed.
		if(onDestroy != null) onDestroy(this);
    }

    void destroyThis() {
        Destroy(gameObject);
    }
}
