/*
 * Shows the popup whose name is set in failMessageName or upgradeMessageName, through PopupList
 * with false as the second argument.
 */
using UnityEngine;

public class GUI_UpgradeButton : MonoBehaviour
{
    public string failMessageName;
    public string upgradeMessageName;


    public void showFailMessage() {
        showPopup(failMessageName);
    }

    public void showUpgradeMessage() {
        showPopup(upgradeMessageName);
    }

    private void showPopup(string popupName) {
        PopupList.instance.showPopup(popupName, false);
    }
}
