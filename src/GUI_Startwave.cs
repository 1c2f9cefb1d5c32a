/*
 * Places start-wave buttons at spawn points and lets the player call the next wave early for a
 * gold bonus. Start builds one button per group of nearby spawn points, keyed by spawn point name.
 * LateUpdate reveals the buttons once checkShowButton allows, then feeds each one the countdown
 * progress. The steps share three values: updateButtons sets nextWave and nextWaveStartTime, and
 * showButtons and hideButtons flip buttonsShown. A click starts the wave through WavesManager, and
 * waveStart pays the bonus, hides the buttons and prepares the wave after it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Startwave : GUI_InGame {

    /// <summary>
    /// Spawn points within this many units of an earlier one share that point's button.
    /// </summary>
    public int nearPointDist = 50;

	private static  GUI_Startwave instance_ = null;
	public static GUI_Startwave instance  {  get { return instance_; }  }

    /// <summary>
    /// Several names can map to the same button when spawn points are grouped.
    /// </summary>
    private Dictionary<string, GUI_StartWaveBtn> startWaveBtnList = new Dictionary<string, GUI_StartWaveBtn>();
    private Wave nextWave;
    /// <summary>
    /// The Time.time at which nextWave begins on its own; both the bonus and the progress are
    /// measured against it.
    /// </summary>
    private float nextWaveStartTime;
    private bool buttonsShown;
    private bool isPreloadDone;

    /// <summary>
    /// Set by hideStartWave(true) and cleared by showStartWave; while it is set,
    /// showStartWave(false) does nothing.
    /// </summary>
    static private bool showLock = false;

    void Awake() {
        AsyncLoader.instance.onPreloadDone += PreloadDone;
        WavesManager.instance.onRewindToSnapshot += onWaveRewind;
		instance_ = this;
        showLock = false;
    }

    void onWaveRewind(int waveIndex, WavesManager.WaveSnapshot snapshot) {
        hideButtons();
        nextWave = WavesManager.instance.waves[waveIndex];
        // Makes the next LateUpdate show the buttons for the rewound wave.
        isPreloadDone = true;
    }

	void Start() {
        updateButtons(WavesManager.instance.waves[0]);
        WavesManager.instance.onWaveStartedEvent += waveStart;

        foreach (SpawnPoint spawnPoint in FindObjectsOfType(typeof(SpawnPoint))) {
            // Names already registered are skipped, so each name keeps its first button.
            if (startWaveBtnList.ContainsKey(spawnPoint.name)) continue;

            // Only spawn points earlier in the returned array are checked, so the lookup below
            // expects the near point's button to be registered already.
            SpawnPoint nearSP = getNearSpawnPoint(spawnPoint);
            if (!nearSP) {
                GameObject tower = Instantiate(Resources.Load("GUI/Startwave/Startwave_Button"), spawnPoint.transform.position, spawnPoint.transform.rotation) as GameObject;
                tower.name += ("_" + spawnPoint.name);
                tower.transform.parent = transform;
                // Buttons stay inactive until showButtons turns them on.
                tower.SetActive(false);
                startWaveBtnList.Add(spawnPoint.name, tower.GetComponent<GUI_StartWaveBtn>());
            }
            else {
                // The shared button is moved to the latest spawn point of its group.
                startWaveBtnList[nearSP.name].transform.position = spawnPoint.transform.position;
                startWaveBtnList.Add(spawnPoint.name, startWaveBtnList[nearSP.name]);
            }
        }

        Zoom cam = FindObjectOfType(typeof(Zoom)) as Zoom;
        if(cam) cam.onChange += onCamChange;
	}

    void LateUpdate() {
        if (buttonsShown) {
            // Seconds elapsed since the countdown began: with timeToStart 20 and 15 seconds left,
            // progress is 20 - 15 = 5.
            float progress = nextWave.timeToStart - (nextWaveStartTime - Time.time);
            foreach (Division d in WavesManager.instance.waves[WavesManager.instance.currentWave].divisions) {
                startWaveBtnList[d.spawnPoint.name].SetProgress(progress);
            }
        }
        else if (nextWave && WavesManager.instance.inProgressWave && checkShowButton()) {
            // Runs once per wave when the show conditions hold; after that, buttonsShown sends
            // LateUpdate to the progress branch above.
            showButtons();
            // DontShow still activates the buttons, but it hides the whole panel's renderers and
            // locks it.
            if (nextWave.showButton == Wave.ShowButtonCondition.DontShow) instance.hideStartWave(true);
            else instance.showStartWave(true);
        }
        // Set by PreloadDone or onWaveRewind; shows the buttons once, whatever the wave
        // conditions.
        if (isPreloadDone) {
            showButtons();
            isPreloadDone = false;
        }
    }

	

    // Можно или и стоит ли нам, показывать нашу кнопку.
    // Проверяем все возможные условия.
    private bool checkShowButton() {
        bool res = false;
        // True only after every unit of the running wave has left (leftWaveUnits is 0).
        // PrevWaveOut needs nothing more, while NoEnemies and DontShow also need no live enemies
        // on the field.
        res = WavesManager.instance.inProgressWave.leftWaveUnits == 0 && (nextWave.showButton == Wave.ShowButtonCondition.PrevWaveOut || ((nextWave.showButton == Wave.ShowButtonCondition.NoEnemies || nextWave.showButton == Wave.ShowButtonCondition.DontShow) && UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length == 0));

        return res;
    }
	
	IEnumerator showButtonsWithPause() {
		// buttonsShown is set before the wait, so LateUpdate skips the show check during the two
		// seconds.
		buttonsShown = true;
		yield return new WaitForSeconds(2);
		showButtons();
	}

    private void showButtons() {
        foreach (Division d in WavesManager.instance.waves[WavesManager.instance.currentWave].divisions) {
            GameObject btn = startWaveBtnList[d.spawnPoint.name].gameObject;
            // A button shared by grouped spawn points is configured only once per show.
            if(btn.active) continue;

            btn.SetActive(true);
            btn.transform.position = d.spawnPoint.transform.position;
            // The icon frame index is the division type's enum value.
            btn.transform.FindChild("StartWave_Icon").GetComponent<PackedSprite>().SetFrame((int)d.divisionType, 0);

            btn.GetComponentInChildren<UIButton>().scriptWithMethodToInvoke = this;
            // UIButton calls StartWaveNowClick on this script by name.
            btn.GetComponentInChildren<UIButton>().methodToInvoke = "StartWaveNowClick";
            btn.transform.GetChild(1).transform.eulerAngles = Vector3.zero;

            Transform loader = btn.transform.Find("StartWave_Loader");
            if (loader != null && loader.GetComponent<GUI_ArcProgressBar>() != null)
            {
                loader.GetComponent<GUI_ArcProgressBar>().transform.eulerAngles = Vector3.zero;
                // The loader ring spans the whole countdown, which matches the progress values
                // from LateUpdate.
                loader.GetComponent<GUI_ArcProgressBar>().maxCooldownValue = nextWave.timeToStart;
                loader.GetComponent<GUI_ArcProgressBar>().resetAngle();
            }

            Zoom cam = FindObjectOfType(typeof(Zoom)) as Zoom;
            if (cam)
            {
                // Registered as a parallax object so the button follows camera scrolling on both
                // axes.
                Zoom.ParalaxObject cur = new Zoom.ParalaxObject(btn, Utils.pixelInUnityPoint(GameObject.FindGameObjectWithTag("GUICamera").camera), true, 
                Zoom.ScrollSides.XY);
                cam.addNewParalaxObject(cur);
            }

            btn.transform.localScale = new Vector3(0f, 0f, 0f);
            // Pops in from zero to full size over one second.
            iTween.ScaleTo(btn, new Vector3(1f, 1f, 1f), 1f);
        }

        buttonsShown = true;
        // Clamps the newly shown buttons into the visible area at once, without waiting for a
        // camera change.
        onCamChange(null);
    }

    private void hideButtons() {
        foreach (GUI_StartWaveBtn btn in startWaveBtnList.Values) {
            // Every button is removed from the camera and deactivated, whether it was shown or
            // not.
            if (FindObjectOfType(typeof(Zoom)) as Zoom)
                (FindObjectOfType(typeof(Zoom)) as Zoom).delParalaxObject(btn.gameObject);
            btn.gameObject.SetActive(false);
        }
        buttonsShown = false;
    }

    public void updateButtons(Wave nextWave_) {
        nextWave = nextWave_;
        // A null wave leaves nextWaveStartTime unchanged.
        if (nextWave != null) nextWaveStartTime = Time.time + nextWave.timeToStart;
    }

    private SpawnPoint getNearSpawnPoint(SpawnPoint currentSP) {
        foreach(SpawnPoint spawn in FindObjectsOfType(typeof(SpawnPoint))) {
            // Stops at the current point itself, so only points earlier in the array are
            // candidates, and the first one within nearPointDist wins.
            if (spawn.name == currentSP.name) break;
            if (Vector3.Distance(currentSP.transform.position, spawn.transform.position) <= nearPointDist) return spawn;
        }

        return null;
    }


    /// <summary>
    /// Keeps buttons on screen. Each x is clamped between the GUI camera's left and right edges and
    /// each z between its bottom and top; with left at -100, a button at x -130 moves to -100. The
    /// zoomCam argument is not read.
    /// </summary>
    private void onCamChange(Zoom zoomCam) {
		if(!buttonsShown) {
			return;
		}
		
        Camera GUICamera = GameObject.FindGameObjectWithTag("GUICamera").camera;
        Zoom.ViewSize vs = new Zoom.ViewSize(GUICamera);

        foreach (GUI_StartWaveBtn obj in startWaveBtnList.Values) {
            float newXPos = obj.transform.position.x;
            if (newXPos < vs.left.Value) newXPos = vs.left.Value;
            if (newXPos > vs.right.Value) newXPos = vs.right.Value;

            float newYPos = obj.transform.position.z;
            if (newYPos < vs.bottom.Value) newYPos = vs.bottom.Value;
            if (newYPos > vs.top.Value) newYPos = vs.top.Value;

            obj.transform.position = new Vector3(newXPos, obj.transform.position.y, newYPos);
        }
    }

	private void PreloadDone()
	{
		isPreloadDone = true;
		// Unsubscribes so the preload show happens only once.
		AsyncLoader.instance.onPreloadDone -= PreloadDone;
	}
	
	private void StartWaveNowClick() {
        // Clicks are ignored while an ability is selected for casting.
        if (GUI_Abilities.castSelected == null) StartWaveNow();
    }

    private void StartWaveNow() {
        if (buttonsShown) {
            // Early starts are counted in statistics, except for the first wave.
            if (nextWave != WavesManager.instance.waves[0]) stat_StartWave();
            WavesManager.instance.StartWaveNow();
        }
    }

    void waveStart(Wave obj) {
        if (buttonsShown) hideButtons();
        if (nextWave)
        {
            // The bonus scales with the time left: waveCost 30, timeToStart 20 and 10 seconds left
            // give 1 + floor(30 * 0.5) = 16.
            int goldAmount = 1 + Mathf.FloorToInt(nextWave.waveCost * ((nextWaveStartTime - Time.time) / nextWave.timeToStart));
            // A result of 1 or less, which includes a start on time or late, pays nothing.
            goldAmount = goldAmount <= 1 ? 0 : goldAmount;
            GameSettings.instance.money += goldAmount;
            stat_GoldFromStartwave(goldAmount);
        }
        // Prepares the countdown for the wave after the one that just started.
        updateButtons(WavesManager.instance.peekNextWave());
    }

    public void showStartWave(bool unlock) {
        // A locked panel is shown again only when unlock is true.
        if (showLock && !unlock) return;
        showLock = false;
        Utils.applyToAllObjectsRecursively(transform, obj => {
            Renderer r = obj.renderer;
            if (r != null) r.enabled = true; // для работы isVisible
        });
    }

    public void hideStartWave(bool withLock) {
        Utils.applyToAllObjectsRecursively(transform, obj => {
            Renderer r = obj.renderer;
            if (r != null) r.enabled = false;
        });
        
        // The lock keeps later showStartWave(false) calls from revealing the panel.
        if (withLock) showLock = true;
    }

    // Статистика

    #region StatsAnomaly
    protected virtual void stat_GoldFromStartwave(int goldAmount) {
            // Both counters get the same amount, even when it is zero.
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGain, goldAmount);
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGainFromPrewave, goldAmount);
    }

    protected virtual void stat_StartWave() {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.PrewaveCount, 1);
    }

    #endregion
}
