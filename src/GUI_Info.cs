/*
 * In-game HUD panel that shows health, gold and wave labels and punches their icons when values
 * change; it also owns the pause dialog and cycles the game speed. Start subscribes to
 * GameSettings and WavesManager events and pushes the current values, so the labels are right
 * before any event fires. Pause and UnPause flip TheGame.pause, and both go through onPause, which
 * either opens the lazily created pause dialog and hides the rest of the GUI, or restores it. hide
 * and show slide the panel with iTween relative to startPosition_, then raise onPanelHide or
 * onPanelShow through iTween's oncomplete message.
 */
using UnityEngine;
using System.Collections;
using System.Linq;


public class GUI_Info : BaseGuiControl
{
	private const string pauseDialogPath = "GUI/Dialogs/Menu_Pause";
	private const float HideTime = 0.5f;

	public GameObject labelHp;
	public GameObject labelGold;
	public GameObject labelWave;

	public System.Action onPanelShow;
	public System.Action onPanelHide;

	private PackedSprite boostSprite_;

	private static GUI_Info instance_ = null;
	/// <summary>
	/// Finds the scene object named "GUI_Info" on first access and returns null if there is none.
	/// startPosition_ is captured only here, so hide and show slide relative to Vector3.zero unless
	/// this property was read before they run.
	/// </summary>
	public static GUI_Info instance
	{
		get
		{
			if(instance_ == null)
			{
				var go = GameObject.Find("GUI_Info");
				if(go != null)
				{
					instance_ = go.GetComponent<GUI_Info>();
					instance_.startPosition_ = go.transform.position;
				}
			}
			return instance_;
		}
	}

	private Vector3 startPosition_ = Vector3.zero;

	/// <summary>
	/// Cached lookup of the speed icon under Wave/Boost/Icons, used by Boost when no button is
	/// passed in.
	/// </summary>
	private PackedSprite boostSprite
	{
		get
		{
			if(boostSprite_ == null)
			{
				boostSprite_ = transform.FindChild("Wave").FindChild("Boost").FindChild("Icons").GetComponent<PackedSprite>();
			}
			return boostSprite_;
		}
	}

	private GUI_WavePanel wavePanel_;

	private GameObject pauseWin;

	private WaveSelectorDialog rewindWindow;

	void Awake() {
		// Bound in Awake so that Start, which runs later, can already set isRewindHidden on the
		// wave panel.
		wavePanel_ = bindControl<GUI_WavePanel>("Wave");
	}

	private GameObject healthSprite;
	private GameObject goldSprite;

	// Use this for initialization
	void Start()
	{
		GameSettings.instance.onMoneyChanged += changeGold;
		WavesManager.instance.onWaveStartedEvent += changeWave;
		GameSettings.instance.onHealthChanged += changeHP;

		healthSprite = Utils.getFirstGameObjectInChilds(gameObject, "Stats_HP");
		goldSprite = Utils.getFirstGameObjectInChilds(gameObject, "Stats_Gold");

		// changeGold gets a difference of 0 here, so the gold icon does not punch at startup;
		// changeHP has no such check and can punch once.
		changeHP(GameSettings.instance.health);
		changeGold(0, GameSettings.instance.money);
		changeWave(null);

		// The pauseDialog getter instantiates the prefab on first access. Hooking onClose to
		// UnPause means closing the dialog resumes the game.
		pauseDialog.Create();
		pauseDialog.onClose += UnPause;

		bool isLastLevelEnded = StatisticsController.instance.levelStars("Level_1_2") > 0;

		// The rewind control is always hidden in "Hardcore" mode; in other modes it is shown only
		// once "Level_1_2" has at least one star.
		wavePanel_.isRewindHidden = GameSettings.modeSettings.modeType == "Hardcore" ? true : !isLastLevelEnded;

		BackButton.instance.Subscribe(Pause);
	}

	private void changeHP(int hp)
	{
		labelHp.GetComponent<SpriteText>().Text = string.Format("{0}/{1}", hp, GameSettings.instance.maxHealth);
		// The iTween.Count check stops a new punch from stacking on one that is still running. The
		// health icon always shrinks, whether health went up or down.
		if(iTween.Count( healthSprite.gameObject) <= 0)
		{
			iTween.PunchScale(healthSprite, new Vector3(-0.5f, -0.5f, -0.5f), GUI_Info.HideTime);
		}
	}

	private void changeGold(int diffGold, int currentGold)
	{
		labelGold.GetComponent<SpriteText>().Text = currentGold.ToString();
		// Only a nonzero change animates. A negative difference shrinks the icon and a positive
		// one grows it: a difference of -10 punches by -0.5, +25 by +0.5.
		if(diffGold != 0 && iTween.Count(goldSprite.gameObject) <= 0) 
		{
			if(diffGold < 0)
			{
				iTween.PunchScale(goldSprite, new Vector3(-0.5f, -0.5f, -0.5f), GUI_Info.HideTime);
			} else
			{
				iTween.PunchScale(goldSprite, new Vector3(0.5f, 0.5f, 0.5f), GUI_Info.HideTime);
			}
		}
	}

	public void changeWave(Wave obj)
	{
		// The argument is not read, so Start can pass null. The label reads as the localized wave
		// word followed by "3/10" for wave 3 of 10.
		int curWave = WavesManager.instance.waveToShow;
		labelWave.GetComponent<SpriteText>().Text = string.Format("{0} {1}/{2}", TheGame.localization.getLocalizedString("[GUI/Wave]"), curWave, WavesManager.instance.totalWaves);
	}

	public void Pause() {
		// Ignored when the game is already paused or the level is complete, so onPause cannot open
		// the dialog twice.
		if(!TheGame.pause && !TheGame.instance.levelComplete) {
			TheGame.pause = true;
			onPause();
		}
	}

	private void UnPause() {
		// Clears the flag unconditionally; it is reached from the pause dialog's onClose.
		TheGame.pause = false;
		onPause();
	}

	private Menu_Pause pauseDialog_;
	private Menu_Pause pauseDialog
	{
		get
		{
			if(pauseDialog_ == null) {
				var obj = Instantiate(Resources.Load(pauseDialogPath)) as GameObject;
				pauseDialog_ = obj.GetComponent<Menu_Pause>();
			}
			return pauseDialog_;
		}
	}

	private void onPause() {
		if(TheGame.pause) {
			pauseDialog.Open();
			// The upgrade panel only appears after "Level_1_2" has stars, the same rule Start uses
			// for rewind. Hide is called on unpause either way.
			if(StatisticsController.instance.levelStars("Level_1_2") > 0){
				GUI_Upgrade.instance.Show(GUI_Info.HideTime);
			}
			
			GUI_InGame.hideGui(true, false, true);
		} else {
			GUI_Upgrade.instance.Hide(GUI_Info.HideTime);

			GUI_InGame.showGui(true, false);
		}
	}

	public void Rewind() {
		// Acts as a toggle: the first call creates the wave selector, and the next call closes it
		// and clears the field so a later call creates a fresh one.
		if(rewindWindow == null) {
			rewindWindow = WaveSelectorDialog.create();
		} else {
			rewindWindow.close();
			rewindWindow = null;
		}
	}

	public void ShowWavePanel(bool show) {
		// Passing true makes the rewind control visible.
		wavePanel_.isRewindHidden = !show;
	}

	#region hide_show
	
	public void hide()
	{
		Hashtable args = new Hashtable();
		// Slides the panel 90 units along z from its start. ignoretimescale keeps the tween moving
		// whatever Time.timeScale is.
		args.Add("position", startPosition_ + new Vector3(0f,0f,90f));
		args.Add("time", GUI_Info.HideTime);
		args.Add("ignoretimescale", true);
		// When the tween completes, iTween sends the "panelHided" message to this object, which
		// then raises onPanelHide.
		args.Add("oncomplete", "panelHided");
		iTween.MoveTo(gameObject, args);
	}
	
	public void show()
	{
		Hashtable args = new Hashtable();
		args.Add("position", startPosition_);
		args.Add("time", GUI_Info.HideTime);
		args.Add("ignoretimescale", true);
		args.Add("oncomplete", "panelShowed");
		iTween.MoveTo(gameObject, args);
	}

	#endregion

	#region boost

	/// <summary>
	/// Holds the speed that Boost advances from, in the cycle 1 → 2 → 4 → 1.
	/// </summary>
	public float nextSpeed = 1;
	/// <summary>
	/// Sets nextSpeed to the value before the requested speed in the cycle, so that Boost lands on
	/// it. For example, gameSpeed 2 sets nextSpeed to 1 and Boost moves it to 2. Any other value
	/// does nothing.
	/// </summary>
	public void setGameSpeed(int gameSpeed)
	{
		if (gameSpeed == 1)
		{
			nextSpeed = 4;
			Boost(null);
		}
		else if (gameSpeed == 2)
		{
			nextSpeed = 1;
			Boost(null);
		}
		else if (gameSpeed == 4)
		{
			nextSpeed = 2;
			Boost(null);
		}
	}

	public void Boost(UIButton btn)
	{
		// A value outside 1, 2 and 4 stays unchanged and is still passed to ChangeBoost.
		if (nextSpeed == 1)
			nextSpeed = 2;
		else if (nextSpeed == 2)
			nextSpeed = 4;
		else if (nextSpeed == 4)
			nextSpeed = 1;

		GameSettings.instance.ChangeBoost(nextSpeed);

		PackedSprite sprite = null;

		if(btn == null) {
			sprite = boostSprite;
		} else {
			// For a button press, the icon is the "Icons" child of the button's parent.
			sprite = Utils.bindObject<PackedSprite>("Icons", btn.transform.parent);
		}
		if(sprite != null) {
			// Plays animation index 4, 6 or 8 for speed 1, 2 or 4.
			sprite.DoAnim(nextSpeed == 1 ? 4 : nextSpeed == 2 ? 6 : 8);
		}
	}

	#endregion boost


	//method for automatically call
	private void panelShowed()
	{
		// Target of the oncomplete message set in show.
		if (onPanelShow != null) {
			onPanelShow();
		}
	}

	//method for automatically call
	private void panelHided()
	{
		// Target of the oncomplete message set in hide.
		if(onPanelHide != null) {
			onPanelHide();
		}
	}

	public void updateWaveDialogButtons() {
		if(rewindWindow != null) {
			rewindWindow.updateButtons();
		}
	}

	public void ChangeButtonEnabled(bool isEnable)
	{
		// Passing true includes inactive children, so hidden buttons are switched as well.
		UIButton[] btns = transform.GetComponentsInChildren<UIButton>(true);
		foreach (UIButton item in btns) {
			item.controlIsEnabled = isEnable;
		}
	}

}
