/*
 * Drives the mission briefing window: Open fills the title, description, star count and briefing
 * map for the chosen mission, then sets up one panel per game mode. Each panel is shown or locked
 * by stars earned in the previous mode. Each also gets a flag from comparing the mode's scaled
 * weight against the current difficulty value. When a panel fires onLevelStart, StartMission
 * stores that mode's settings and loads the mission that Open last stored. Close undoes Open's
 * back-button subscription and map GUI hiding.
 */
using UnityEngine;

using System;

public class Window_Mission : Window {
	/// <summary>
	/// Scale applied to a mode weight after it is divided by the largest weight, so weights land on
	/// a 0 to 24 range before comparison with the difficulty value.
	/// </summary>
	private const float weightConst = 24f;

	public GUI_ModePanel[] modePanels;

	public GameObject leadersButton;

	public Action onOpen;

	public Action onClose;

	private string selectedMission = string.Empty;

	public bool isShowed {
		get { return gameObject.activeSelf; }
	}

	/// <summary>
	/// A value of 0 means not yet computed, so the scan runs again on every read while the result
	/// stays 0.
	/// </summary>
	private float maxModeWeight_ = 0f;
	private float maxModeWeight {
		get { 
			if(maxModeWeight_ == 0f)
			{
				// Takes the largest getModeWeight over every level in the library and modes 1 to
				// 4; mode 0 is left out here, as in Open.
				for(int x = 0; x < TheGame.instance.objectsLibrary.levels.Length; x++)
				{
					for(int mode = 1; mode < 5; mode++)
					{
						if(maxModeWeight_ == 0f)
						{
							maxModeWeight_ = TheGame.gameGeneratorParameters.getModeWeight(TheGame.instance.objectsLibrary.levels[x].levelName, mode);
						}
						else
						{
							float val = TheGame.gameGeneratorParameters.getModeWeight(TheGame.instance.objectsLibrary.levels[x].levelName, mode);
							if(val > maxModeWeight_)
							{
								maxModeWeight_ = val;
							}
						}
					}
				}
			}

			return maxModeWeight_;
		}
	}

	private Sprite briefingMap_;
	private Sprite briefingMap {
		get {
			if (briefingMap_ == null) {
				briefingMap_ = Utils.bindObject<Sprite>("BriefingMap", transform);
			}
			return briefingMap_;
		}
	}
	
	private GUI_StarsCount starsCount_;
	private GUI_StarsCount starsCount {
		get {
			if (starsCount_ == null) {
				starsCount_ = Utils.bindObject<GUI_StarsCount>("StarsCount", transform);
			}
			return starsCount_;
		}
	}

	protected override void Start() {
		base.Start();

		var cancel = transform.FindChild("CancelButton").GetComponent<GUI_NinePath_Button>();
		cancel.onClick += Close;

		var startCompanyButton = transform.FindChild("LeadersButton").GetComponent<GUI_NinePath_Button>();
		startCompanyButton.onClick += OpenLeaders;

		// Buttons and mode-panel handlers are wired before the window hides itself, so they are
		// ready when Open activates it.
		gameObject.SetActive(false);

		for (int i = 0; i < modePanels.Length; ++i) {
			modePanels[i].onLevelStart += StartMission;
		}
	}

	private void StartMission(GameModeSettings modeSettings) {
		GameSettings.modeSettings = modeSettings;

		TheGame.LoadLevel(selectedMission);
	}

	public void Open(string mission) {

		// Paired with the Unsubscribe in Close, so the back button closes this window while it is
		// open.
		BackButton.instance.Subscribe(Close);
		
		// Kept for StartMission and OpenLeaders, which run later from button clicks.
		selectedMission = mission;

		GameObjectsLibrary.LevelMeta meta = TheGame.instance.objectsLibrary.GetLevelMetaByName(mission);


		float curDiffValue = DifficultCalc.currentDiffValue;

		int? currentLevelStars = StatisticsController.instance.levelStars(mission);

		// The parser is reset before new title and description keys are set, so the previous
		// mission's text does not carry over.
		gameObject.GetComponent<MissionParser>().reset();
		gameObject.GetComponent<MissionParser>().setString(new string[] { "[" + selectedMission + "/Title]", "[" + selectedMission + "/Description]" });

		starsCount.SetStars(currentLevelStars.HasValue ? currentLevelStars.Value : 0, 15);

		// Hides every object under BriefingMap except those named after the mission; the root
		// itself is skipped so it stays active.
		Utils.applyToAllObjectsRecursively(transform.FindChild("BriefingMap"), (Transform obj) => {
			if (obj.name != "BriefingMap") {
				obj.gameObject.SetActive(obj.name == selectedMission);
			}
		});

		gameObject.SetActive(true);
		
		// needShow carries whether the previous panel's mode has stars, so the first panel is
		// always shown and each later ordinary panel needs stars in the one before it.
		bool needShow = true;
		bool needHardcoreShow = true;
		for (int mode = 0; mode < modePanels.Length; ++mode) {
			if (!modePanels[mode].isInit) {
				modePanels[mode].init(TheGame.gameModeSettings[mode]);
			}

			int? levelStars = StatisticsController.instance.levelStars(mission, modePanels[mode].modeSettings.modeId); 
			if (!levelStars.HasValue) {
				// -1 marks a mode never played, so the later check levelStars > 0 is false for it.
				levelStars = -1;
			}
			if (modePanels[mode].modeSettings.modeType == "Hardcore") {
				int? minLevelStars = StatisticsController.instance.levelStars("Level_1_3");
				// A Hardcore panel appears only when this mission and level Level_1_3 both have
				// more than zero stars, regardless of the previous panel.
				needHardcoreShow = (currentLevelStars.HasValue && currentLevelStars.Value > 0) && (minLevelStars.HasValue && minLevelStars.Value > 0);
			} else {
				needHardcoreShow = needShow;
			}
			
			float modeWeight = 0f;
			// Mode 0 uses the level's own difficulty; modes 1 to 4 use the generated mode weight.
			// For example, weight 12 with largest weight 16 gives 12 / 16 * 24 = 18, so the flag
			// is true when the difficulty value is below 18.
			if(mode == 0)
			{
				modeWeight = meta.originalDifficult;
			}
			if(mode > 0 && mode < 5)
			{
				modeWeight = TheGame.gameGeneratorParameters.getModeWeight(selectedMission, mode);
			}
			
			modePanels[mode].UpdatePanel(needHardcoreShow, levelStars.Value, (modeWeight / maxModeWeight * weightConst > curDiffValue));
			needShow = (levelStars.HasValue && levelStars.Value > 0);
		}
		
		// The leaderboard button only appears once the player has any stars at all.
		leadersButton.SetActive(StatisticsController.instance.TotalStars > 0);

		AudioManager.instance.playSound("uiSFX/uiWindowOpen", gameObject);
		GUI_MainMapController.instance.HideMapGUI();
		
		if (onOpen != null) {
			onOpen();
		}
	}

	public void Close() {
		BackButton.instance.Unsubscribe();
		gameObject.SetActive(false);
		GUI_MainMapController.instance.ShowMapGUI();
		if (onClose != null) {
			onClose();
		}
	}

	void OpenLeaders() {
		GUI_MainScene.instance.LeaderboardForLevel(selectedMission);
	}

	/// <summary>
	/// Returns the last active button among all panels except the final one, with its index; gives
	/// null and 0 when none is active.
	/// </summary>
	public GameObject GetLastButton(out int buttonId) {
		GameObject lastButton = null;
		GameObject b;
		buttonId = 0;
		
		// Skip self mode
		for (int i = 0; i < modePanels.Length - 1; ++i) {
			b = modePanels[i].GetButton();
			if(b != null && b.activeSelf) {
				lastButton = b;
				buttonId = i;
			}
		}
		
		return lastButton;
	}


}
