/*
 * Shows a confirmation popup that resets the skill tree and refunds the overall skill price minus
 * a commission. ShowMenu computes and stores that commission, fills in the text, places the icon,
 * locks the skill tree dialog's buttons and game input, and hands the back button to HideMenu.
 * SkillReset refunds using the stored commission, clears and resets skills, saves, and hides the
 * popup, so ShowMenu has to run before it.
 */
using UnityEngine;

public class Menu_SkillResetNotification : Window {
	
	/// <summary>
	/// Share of the overall skill price kept as commission; with 0.2 and a price of 47,
	/// CeilToInt(9.4) gives 10, so 37 souls are refunded.
	/// </summary>
	public float requiredSoulsMultiplier = 0.2f;
	
	int soulsCommision;
	
	/// <summary>
	/// Read from the skill tree on every access, not cached.
	/// </summary>
	int baseSkillsCost { get { return SkillTreeController.instance.getSkillsOverallPrice(); } }
	
	void Start () {
		GUI_NinePath_Button resetBtn = Utils.bindObject<GUI_NinePath_Button>("ResetButton", this.transform);
		if (resetBtn != null) resetBtn.onClick += SkillReset;
		
		GUI_NinePath_Button cancelBtn = Utils.bindObject<GUI_NinePath_Button>("CancelButton", this.transform);
		if (cancelBtn != null) cancelBtn.onClick += Cancel;
		
	}
	void SkillReset () {
		// The refund is computed here, before skills are cleared and reset below.
		StatisticsController.instance.Souls += baseSkillsCost - soulsCommision;
		StatisticsController.instance.skills.Clear();
		SkillTreeController.instance.resetAllSkills();
		StatisticsController.instance.saveStorage();
		GUI_SKTDialog.instance.updateResetButton();
		HideMenu();
	}
	void Cancel () {
		HideMenu();
	}
	public void ShowMenu(){
		gameObject.SetActive(true);
		soulsCommision = Mathf.CeilToInt(baseSkillsCost * requiredSoulsMultiplier);
		SpriteText txt = Utils.bindObject<SpriteText>("Text",this.transform);
		LocalText ltxt = Utils.bindObject<LocalText>("Text",this.transform);
		PackedSprite icon  = Utils.bindObject<PackedSprite>("Icons",this.transform);
		// The template's %n placeholder gets the commission before the string is localized.
		txt.Text = TheGame.localization.getLocalizedString(ltxt.template.Replace("%n",soulsCommision.ToString()));
		Vector3 pos = icon.transform.position;
		// Moves the icon's x to the right edge of the rendered text so it sits after the number.
		pos.x = txt.renderer.bounds.max.x;
		icon.transform.position = pos;
		// Locks every UIButton under the skill tree dialog, inactive ones included, while the
		// popup is open.
		activateButtons(false);
		Camera.main.GetComponent<InputController>().isInput = false;
		BackButton.instance.Subscribe(HideMenu);
	}
	/// <summary>
	/// Reverses ShowMenu's locks; reached from the reset, cancel and back buttons.
	/// </summary>
	public void HideMenu(){
		gameObject.SetActive(false);
		activateButtons(true);
		Camera.main.GetComponent<InputController>().isInput = true;
		BackButton.instance.Unsubscribe();
	}
	
	private void activateButtons(bool value){
		UIButton[] b = GUI_SKTDialog.instance.transform.GetComponentsInChildren<UIButton>(true);
		foreach(UIButton q in b) q.controlIsEnabled = value;
	}
}
