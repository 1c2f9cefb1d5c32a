/*
 * Dialog that rewinds the level to an earlier wave for a soul cost. Start pauses, hides the
 * in-game GUI and closes the build menu, then waits for the GUI-hidden event; once materials load,
 * asyncOpen fills the selector with one item per wave up to waveToShow. onOK charges the selected
 * cost, records statistics, closes, plays the time-warp effect and rewinds. The GUI comes back
 * when the effect ends, or right away on cancel.
 */
using UnityEngine;

public class WaveSelectorDialog : BaseGuiControl
{
	public static readonly string ResourcePath = "GUI/Dialogs/SelectWaveDialog";
	public static WaveSelectorDialog create(){
		// Instantiates the prefab at ResourcePath and returns its dialog component.
		GameObject instance = Instantiate(Resources.Load(ResourcePath)) as GameObject;
		return instance.GetComponent<WaveSelectorDialog>();
	}
	
	private HorizontalSelector horizontalSelector_;
	private GUI_NinePath_Button cancelButton_;
	private GUI_NinePath_Button okButton_;
	private GUI_NinePath_Button skillTreeButton_;
	
	private SpriteText costLabel_;
	
	void Awake()
	{
		horizontalSelector_ = bindControl<HorizontalSelector>("HorizontalSelector");
		cancelButton_ = bindControl<GUI_NinePath_Button>("CancelButton");
		okButton_ = bindControl<GUI_NinePath_Button>("OKButton");
		costLabel_ = bindControl<SpriteText>("CostLabel");
		
		cancelButton_.onClick += onCancel;
		okButton_.onClick += onOK;
		horizontalSelector_.onItemSelected += onItemSelected;
	}
	
	
	void Start ()
	{
		TheGame.pause = true;
		GUI_InGame.hideGui(true, false, true);
		GUI_BuildMenu.instance.closeMenu(true);
		
		// Kept inactive until the in-game GUI finishes hiding.
		gameObject.SetActive(false);
		GUI_InGame.instance.onGUIHide += OpenWithDelay;
	}
	
	private void OpenWithDelay(){
		// Unsubscribes first so it runs once per open; the back button stays off while materials
		// load.
		GUI_InGame.instance.onGUIHide -= OpenWithDelay;
		BackButton.instance.isEnable = false;
		
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			// asyncOpen runs only from a MaterialLoader's onLoad; removing before adding keeps a
			// single subscription.
			loader.onLoad -= asyncOpen;
			loader.onLoad += asyncOpen;
			loader.load();
		}
	}

	private void asyncOpen(){
		BackButton.instance.isEnable = true;
		BackButton.instance.Subscribe(onCancel);
		gameObject.SetActive(true);
		GUI_Upgrade.instance.Show(0.5f);
		GUI_StarsAndSouls.instance.Show(0.5f);
		for (int i=1; i<=WavesManager.instance.waveToShow; i++) {
			WaveListItem item = WaveListItem.create();
			// Integer division happens before the multiply: a maximum of 1000 over 7 waves gives
			// 142 per wave, so wave 3 costs 426.
			item.waveCost = WavesManager.instance.maxTimeMachineCost / WavesManager.instance.waves.Length * i;
			item.waveIndex = i;
			horizontalSelector_.addItem(item.gameObject);
		}

		AudioManager.instance.playSound("uiSFX/uiWindowOpen", gameObject, false, true, default(Vector3));
		// Preselects the latest wave.
		horizontalSelector_.selectLast();
		updateButtons();
	}
	
	void fillWithTestData(int count){
		for (int i = 1; i <= count; i++) {
			WaveListItem item = WaveListItem.create();
			item.waveCost = i * 10;
			item.waveIndex = i;
			horizontalSelector_.addItem(item.gameObject);
		}
	}
	
	void onOK(){
		WaveListItem item = horizontalSelector_.selectedItem;
		int cost = item.waveCost;
		int wave = item.waveIndex;
		// Souls are read before charging so the statistics can report the amount held at the time.
		int soulsBeforeRewind = StatisticsController.instance.Souls;
		// Nothing changes if souls fall short; updateButtons disables OK in the same case.
		if(StatisticsController.instance.Souls < cost) return;

		StatisticsController.instance.Souls -= cost;
		StatisticsController.instance.addAbilityLandmarkRewindCount("Rewind", cost);

		// waveDiff is how many waves back; the percent is integer, so 150 of 600 souls gives 25.
		OnlineStat_RewindUse(WavesManager.instance.waveToShow - wave, soulsBeforeRewind, cost * 100 / soulsBeforeRewind, cost);
		stat_SoulsSpent(cost);
		
		close();
		
		TimewrapEffect.instance.executeEffect();
		TimewrapEffect.instance.onEndEffect += effectEnd;
		// Items are numbered from 1, so snapshot index is wave minus one.
		WavesManager.instance.rewindToSnapshot(wave-1);
		GUI_Info.instance.changeWave(null);
	}
	
	void onCancel(){
		close();
		ShowGUI ();
	}
	
	void effectEnd(){
		TimewrapEffect.instance.onEndEffect -= effectEnd;
		ShowGUI();
	}
	
	void onItemSelected(WaveListItem item) {
		costLabel_.Text = item.waveCost.ToString();
		updateButtons();
	}
	
	/// <summary>
	/// Undoes what opening set up: back button, materials, side panels and pause.
	/// </summary>
	public override void close(){
		BackButton.instance.Unsubscribe();
		MaterialLoader loader = GetComponent<MaterialLoader>();
		if (loader != null)
		{
			loader.unload();
		}
		GUI_Upgrade.instance.Hide(0.5f);
		GUI_StarsAndSouls.instance.Hide(0.5f);
		TheGame.pause = false;
		base.close();
	}

	void ShowGUI()
	{
		GUI_InGame.showGui(true, false);
	}
	
	/// <summary>
	/// OK is enabled only when souls are at least the selected cost.
	/// </summary>
	public void updateButtons(){
		WaveListItem item = horizontalSelector_.selectedItem;
		int cost = item.waveCost;
		int soulis = StatisticsController.instance.Souls;
		if(StatisticsController.instance.Souls < cost) {
			okButton_.buttonEnable = false;
			return;
		}
		okButton_.buttonEnable = true;
	}

	protected virtual void stat_SoulsSpent(int amount)
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulSpend, amount);
	}

	protected virtual void OnlineStat_RewindUse(int waveDiff, int currentSouls, float percentSouls, int souls)
	{
		Stat.instance.sendEventWithDelay(new StatEvent("rewind.use", GameSettings.instance.levelIndex, waveDiff, StatEvent.groupCurrentSouls(currentSouls), percentSouls, WavesManager.instance.waveToShow, souls, true));
	}
}
