/*
 * Lays out the in-game wave controls depending on whether the rewind button is hidden. The setter
 * applies the change at once through updateLayout, which needs the four objects bound in Awake. It
 * also needs the rewind button's starting local position, which Awake saves so it can be restored.
 */
using UnityEngine;

public class GUI_WavePanel : BaseGuiControl
{
    private GameObject pauseButton_;
    private GameObject rewindButton_;
    private GameObject boostButton_;
    private GameObject wavePanel_;

    private Vector3 rewindButtonDefaultPosition_;

    private bool isRewindHidden_ = false;

    public bool isRewindHidden
    {
        get { return isRewindHidden_; }
        set
        {
            isRewindHidden_ = value;
            updateLayout();
        }
    }

    void Awake()
    {
        pauseButton_ = bindGameObject("Pause");
        rewindButton_ = bindGameObject("Rewind");
        boostButton_ = bindGameObject("Boost");
        wavePanel_ = bindGameObject("Panel_Wave");

        rewindButtonDefaultPosition_ = rewindButton_.transform.localPosition;
    }

    void updateLayout()
    {
        Vector3 wavepanelPos = wavePanel_.transform.localPosition;

        if (isRewindHidden_)
        {
            wavepanelPos.x = -80f;
            // This sets the world position, unlike the localPosition restored in the other branch.
            rewindButton_.transform.position = new Vector3(0f, 0f, 0f);
        }
        else
        {
            wavepanelPos.x = -130f;
            rewindButton_.transform.localPosition = rewindButtonDefaultPosition_;
        }

        // The boost button shows its "Last" variant while rewind is hidden, and its "Normal"
        // variant otherwise.
        boostButton_.transform.FindChild("Last").gameObject.SetActive(isRewindHidden_);
        boostButton_.transform.FindChild("Normal").gameObject.SetActive(!isRewindHidden_);
  
        wavePanel_.transform.localPosition = wavepanelPos;
    }
}
