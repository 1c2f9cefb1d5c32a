/*
 * Upgrade button singleton that slides in and out. Start applies ScreenPlacement, stores the
 * position as the shown spot and hides at once; Hide moves the button 80 units toward -z and Show
 * brings it back, both eased and ignoring time scale.
 */
using UnityEngine;

public class GUI_Upgrade : MonoBehaviour
{
    private static GUI_Upgrade instance_;
    public static GUI_Upgrade instance
    {
        get
        {
            // Found on first use by the GameObject named "ButtonUpgrade" and cached.
            if (!instance_) instance_ = GameObject.Find("ButtonUpgrade").GetComponent<GUI_Upgrade>();
            return instance_;
        }
    }

    private Vector3 startPosition;

    void Start() {
        ScreenPlacement sp = GetComponent<ScreenPlacement>();
        if (sp) sp.updatePosition();

        startPosition = transform.position;
        // Zero time hides the button instantly when the scene starts.
        Hide(0);
    }


    public void Show(float time = 0.5f) {
        iTween.MoveTo(gameObject, iTween.Hash("position", startPosition, "time", time, "easetype", iTween.EaseType.easeOutQuart, "ignoretimescale", true));
    }

    public void Hide(float time = 0.5f) {
        iTween.MoveTo(gameObject, iTween.Hash("position", startPosition + new Vector3(0, 0, -80), "time", time, "easetype", iTween.EaseType.easeOutQuart, "ignoretimescale", true));
    }

}
