/*
 * Wires the reset button to show the reset notification and clear the book's selections.
 * exitToMainScene closes the skill-tree dialog.
 */
using UnityEngine;

public class GUI_Skilltree : MonoBehaviour {
	public GameObject menuNotification;

	void Start () {
		var resetButton = Utils.bindObject<GUI_NinePath_Button>("ResetButton", transform);
		if (resetButton != null) {
			resetButton.onClick += resetSkills;
		}
	}

	public void exitToMainScene(){
		GUI_SKTDialog.instance.CloseDialog();
	}

	private void resetSkills(){
		// With no notification assigned, a reset click does nothing.
		if(menuNotification != null){
			var notification = Utils.bindObject<Menu_SkillResetNotification>(menuNotification);
			notification.ShowMenu();
			SkTBook.current.hideSelections();
		}
	}
}
