/*
 * Singleton panel that slides in and out. Start applies ScreenPlacement, stores the result as the
 * shown position and hides at once; Show and Hide then tween between that spot and one 60 units
 * further along z, eased and ignoring time scale.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Security.Policy;
using UnityEngine;
using Random = UnityEngine.Random;

public class GUI_StarsAndSouls : MonoBehaviour
{
    private static GUI_StarsAndSouls instance_;
    public static GUI_StarsAndSouls instance {
        get
        {
            // Looked up lazily and cached; returns null while no instance exists in the scene.
            if (!instance_) {
                GUI_StarsAndSouls found = FindObjectOfType(typeof(GUI_StarsAndSouls)) as GUI_StarsAndSouls;
                if (found) instance_ = found.GetComponent<GUI_StarsAndSouls>();
            }
            return instance_;
        }
    }

    private Vector3 startPosition;

    void Start()
    {
        ScreenPlacement sp = GetComponent<ScreenPlacement>();
        // Placement is applied before startPosition is read, so the stored position reflects the
        // screen layout.
        if (sp) sp.updatePosition();
        startPosition = transform.position;
        // Zero time hides the panel instantly when the scene starts.
        Hide(0);
    }

    public void Show(float time = 0.5f) {
        iTween.MoveTo(gameObject, iTween.Hash("position", startPosition, "time", time, "easetype", iTween.EaseType.easeOutQuart, "ignoretimescale", true));
    }

    public void Hide(float time = 0.5f) {
        iTween.MoveTo(gameObject, iTween.Hash("position", startPosition + new Vector3(0, 0, 60), "time", time, "easetype", iTween.EaseType.easeOutQuart, "ignoretimescale", true));
    }
}
