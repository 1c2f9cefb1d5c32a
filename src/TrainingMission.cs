/*
 * Runs the first training level while the LevelTraining counter is zero. Start hooks tower builds
 * and wave starts and limits building to the mortar tower. The first Update hides the start-wave
 * button, stops the first two waves from starting on their own and shows the build popup. During
 * the first wave, spawned enemies get 10 health and hint popups appear. Once that wave is cleared,
 * tips are shown and units towers are allowed too. The third wave start allows all three tower
 * types and stops listening for waves.
 */
using UnityEngine;
using System.Collections;
using System;

public class TrainingMission : MonoBehaviour 
{
    private bool firstTowerIsBuilded = false;
    private bool secondTowerIsBuilded = false;
    public GameObject firstPlaceholder;
    public GameObject secondPlaceholder;
    /// <summary>
    /// Static, so it is shared and outlives this object; Start resets it to zero for each run.
    /// </summary>
    private static int waveId = 0;
    protected bool isTrainingMission = false;
    
    private GUI_PopupParser firstTowerPopup;
    private GUI_PopupParser secondTowerPopup;

    protected bool isFirstUpdate = true;

	protected virtual void Start () 
    {
        waveId = 0;
        isTrainingMission = StatisticsController.instance.getCounterValue(StatisticsController.Counters.LevelTraining) == 0;

	    if (isTrainingMission)
	    {
	        GUI_BuildMenu.instance.onBuildTower += towerIsBuilded;
	        WavesManager.instance.onWaveStartedEvent += waveStarted;
            StartCoroutine(changeTowersList("MortarTower")); 
	    }
	}

    protected IEnumerator changeTowersList(string towersList)
    {
      
        yield return null;
        yield return null ;

        // Semicolon-separated names, each filling three slots for levels 1 to 3, e.g.
        // "MortarTower;UnitsTower" gives six entries, with mortar at 0-2 and units at 3-5.
        var towersArray = towersList.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        System.Array.Resize(ref GameSettings.instance.availableTowers, towersArray.Length * 3);
        // Clearing nulls any entries Resize kept from the previous list.
        System.Array.Clear(GameSettings.instance.availableTowers,0,GameSettings.instance.availableTowers.Length);
        var towers = TheGame.instance.objectsLibrary.towers;
        for (int i = 0; i < towersArray.Length; i++)
        {
            // Array.Find takes the first library path that contains the name plus the level
            // suffix.
            GameSettings.instance.availableTowers[(i*3)] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl1")));
            GameSettings.instance.availableTowers[(i * 3) + 1] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl2")));
            GameSettings.instance.availableTowers[(i * 3) + 2] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl3")));
        }

        GameSettings.instance.saveNewTowers();       
   

    }

    protected void waveStarted(Wave currentWave)
    {
        // Counts wave starts: the first sets up the tutorial, the third opens the full tower list,
        // and the second does nothing here.
        waveId++;
        if (waveId == 1)
        {
            currentWave.onEnemySpawn += firstWaveSpawn;
            StartCoroutine(showAddinTraining());
            StartCoroutine(waitForWaveDie(currentWave));
        }
        if (waveId == 3)
        {
            WavesManager.instance.onWaveStartedEvent -= waveStarted;
            StartCoroutine(changeTowersList("MortarTower;UnitsTower;GunTower"));
        }
    }

    IEnumerator waitForWaveDie(Wave curWave)
    {
        yield return new WaitForSeconds(1f);
        // Polled every frame until no live enemies remain.
        while (UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length > 0)
            yield return null;
        yield return new WaitForSeconds(1f);

        Tips.Tip towerTip = Array.Find(Tips.instance.tips, obj => obj.tipName == "Towers_2");
        towerTip.tipType = Tips.Tip.TipType.Tip;
        Tips.Tip tutorialTip = Array.Find(Tips.instance.tips, obj => obj.tipName == "Tutorial_4");
        tutorialTip.tipType = Tips.Tip.TipType.Tip;
        // Chaining the tips makes Tutorial_4 follow Towers_2.
        towerTip.nextTip = tutorialTip;
        Tips.instance.createNewTip(towerTip);

        yield return new WaitForSeconds(1f);
        StartCoroutine(changeTowersList("MortarTower;UnitsTower"));
        // If a tower already stands on the first placeholder, the second popup points at the
        // second placeholder instead.
        if (firstPlaceholder.GetComponent<Placeholder>().hasTower)
            Array.Find(PopupList.instance.popups, obj => obj.popupId == "Training_2").objectiveGO = secondPlaceholder;
        
        secondTowerPopup = PopupList.instance.showPopup("Training_2",true).GetComponent<GUI_PopupParser>();
        
    }
    private void firstWaveSpawn(EnemyBase enemy)
    {
        enemy.health = 10;
    }

    IEnumerator showAddinTraining()
    {
        PopupList.instance.showPopup("Training_4",false);
        yield return new WaitForSeconds(6f);
        PopupList.instance.showPopup("Training_5",false);
       
    }

    protected virtual void Update()
    {
        if (isFirstUpdate)
        {
            if (isTrainingMission)
            {
                GUI_Startwave.instance.hideStartWave(true);
                // Waves 0 and 1 will not start by themselves, and wave 1 shows no button.
                WavesManager.instance.waves[0].startCondition = Wave.WaveStartCondition.DontStart;
                WavesManager.instance.waves[1].showButton = Wave.ShowButtonCondition.DontShow;
                WavesManager.instance.waves[1].startCondition = Wave.WaveStartCondition.DontStart;                
                StartCoroutine(firstPopup());
            }
            isFirstUpdate = false;
        }
    }

    protected IEnumerator firstPopup()
    {
        yield return new WaitForSeconds(0.5f);
        firstTowerPopup = PopupList.instance.showPopup("Training_2",false).GetComponent<GUI_PopupParser>();
    }

    void towerIsBuilded()
    {
        GUI_Startwave.instance.showStartWave(true);

        // Only on the first build, and only if the start-wave UI has a child, is the Training_3
        // popup aimed at and parented to the start button.
        if (!firstTowerIsBuilded && GUI_Startwave.instance.transform.childCount>0)
        {
            Array.Find(PopupList.instance.popups, obj => obj.popupId == "Training_3").objectiveGO = GUI_Startwave.instance.transform.GetChild(0).GetComponentInChildren<UIButton>().gameObject;
            GameObject btn = PopupList.instance.showPopup("Training_3",false);
            btn.transform.parent = GUI_Startwave.instance.transform.GetChild(0).GetComponentInChildren<UIButton>().transform;
        }
        firstTowerIsBuilded = true;


        // Whichever build popup is open is closed once any tower is built.
        if (firstTowerPopup != null)
            firstTowerPopup.Hide();
        if (secondTowerPopup != null)
            secondTowerPopup.Hide();
    }
}
