/*
 * Forwards a start-wave countdown value to the GUI_ArcProgressBar on the child named
 * "StartWave_Loader", found on first use and cached.
 */
using UnityEngine;

public class GUI_StartWaveBtn : MonoBehaviour
{
    GUI_ArcProgressBar progBar_;
    GUI_ArcProgressBar progBar { get { if (progBar_ == null) progBar_ = transform.FindChild("StartWave_Loader").GetComponent<GUI_ArcProgressBar>(); return progBar_; } }

    public void SetProgress(float progress)
    {
        progBar.currentValue = progress;
    }
}
