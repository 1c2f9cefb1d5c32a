/*
 * Controls one game-mode button panel. init stores the GameModeSettings, sets up stars, titles and
 * the souls bonus label, and hooks the button so a click raises onLevelStart with those settings.
 * UpdatePanel reads modeSettings, so it must run after init; it switches the panel between its
 * active and locked looks.
 */
using System;
using UnityEngine;

public class GUI_ModePanel : MonoBehaviour {
	public enum IconState {
		Easy,
		Hard,
		Hardcore,
		Lock
	}

	const string StarsPanelName = "Stars";
	const float TranslateTitleWithBonus = 7.5f;

	public GUI_StarsPanel starsPanel;
	
	public GameObject activeTitle;
	public GameObject bonusTitle;
	public GameObject unactiveTitle;

	public GUI_NinePath_Button button;
	public PackedSprite circle;
	public PackedSprite icon;
	
	public Action<GameModeSettings> onLevelStart = null;
	
	private bool isInit_ = false;
	
	public GameModeSettings modeSettings { get; private set; }
	
	public bool isInit {
		get {
			return isInit_;
		} 
		private set {
			isInit_ = value;
		}
	}


	//------------------------------------------------------
	public void init(GameModeSettings modeSettings) {
		this.modeSettings = modeSettings;
				
		starsPanel.SetStars(modeSettings.starsCount);

		button.onClick += StartButtonClick;
		
		activeTitle.GetComponent<LocalText>().Translate(String.Format("[{0}]", modeSettings.translation));
		unactiveTitle.GetComponent<LocalText>().Translate(String.Format("[{0}]", modeSettings.translation));

		bool isBonus = modeSettings.soulsBonus > 0;
		bonusTitle.SetActive(isBonus);
		if (isBonus) {
			// The active title is shifted 7.5 along its y axis to make room for the bonus label.
			activeTitle.transform.Translate(0, TranslateTitleWithBonus, 0);
			bonusTitle.GetComponent<LocalText>().Translate(modeSettings.soulsBonus.ToString());
		}
		
		isInit = true;
	}
	
	public void UpdatePanel(bool isActive, int starsCount, bool isDifficult) {
		if (!isActive) {
			ChangeIcon(IconState.Lock);
		} else {
			// Softcore picks Hard or Easy by isDifficult; any other modeType uses Hardcore. The
			// enum name doubles as the animation name on both sprites.
			ChangeIcon((modeSettings.modeType == "Softcore")?(isDifficult?IconState.Hard:IconState.Easy):IconState.Hardcore);
		}
		
		button.buttonEnable = isActive;
		
		activeTitle.SetActive(isActive);
		unactiveTitle.SetActive(!isActive);
		
		starsPanel.ActivateStars(starsCount);

		bool isBonus = modeSettings.soulsBonus > 0;
		if (isBonus) {
			// Once at least one star is earned, the label shows soulsBonus / 2, so a bonus of 10
			// shows 5.
			var bonus = starsCount > 0 ? (modeSettings.soulsBonus / 2).ToString() : modeSettings.soulsBonus.ToString();
			bonusTitle.GetComponent<LocalText>().Translate(bonus);
		}
	}

	void StartButtonClick() {
		if (onLevelStart != null)
		onLevelStart(modeSettings);
	}
	
	/// <summary>
	/// Returns the circle as the tap target only while the button is enabled, otherwise null.
	/// </summary>
	public GameObject GetButton() {
		if (!button.buttonEnable) 
			return null;

		return circle.gameObject;
	}
	
	public void ChangeIcon(IconState state) {
		ChangeAnimation(circle, state.ToString());
		ChangeAnimation(icon, state.ToString());
	}

	/// <summary>
	/// An unknown animation name leaves the sprite unchanged.
	/// </summary>
	void ChangeAnimation(PackedSprite sprite, string newAnimName) {
		UVAnimation animation = sprite.GetAnim(newAnimName);
		if (animation != null)
			sprite.DoAnim(animation);
	}
}
