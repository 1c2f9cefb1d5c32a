/*
 * While the tip named abilityTipName has not yet been recorded, hides the wave panel on the first
 * frame and listens for tips opening. One second after that tip opens, the panel is shown again
 * and the listener is removed.
 */
using UnityEngine;

public class RewindPresentation : MonoBehaviour
{ 
    public string abilityTipName;
    private bool activatePresentation;
    private bool firstUpdate = true;
    private GameObject abilityButton;
       
    private void Start()
    {
        activatePresentation = !StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, abilityTipName);
        if (activatePresentation)
            preparePresentation();
       
    }

    void Update()
    {
        if (activatePresentation && firstUpdate)
        {
            GUI_Info.instance.ShowWavePanel(false);
            firstUpdate = false;
        }
    }

    void AbilityPresent(string tipName)
    {
        if (tipName == abilityTipName)
        {
            // showRewindButton is the callback named for the one-second wait.
            TheGame.instance.itweenWait(gameObject, 1f, "showRewindButton");
        }
    }

    void showRewindButton()
    {
        GUI_Info.instance.ShowWavePanel(true);
        presentationEnd();
    }

    private void preparePresentation()
    {
        Tips.instance.onTipOpen += AbilityPresent;
    }

    private void presentationEnd()
    {
        Tips.instance.onTipOpen -= AbilityPresent;
    }

}
