/*
 * Runs the second training level while the LevelTraining2 counter is zero. As an
 * IAltWavesController it lets WavesManager swap originalWaves for altWaves. Building starts with
 * only the magic tower; each build hides the popup and counts towers. After one build nothing can
 * be built until the next wave is cleared and the slow tower is offered; after two builds all five
 * types are offered. Each wave start waits for the wave to clear. Once two towers are built, the
 * original waves are restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrainingMission2 : MonoBehaviour, IAltWavesController
{
    private int buildedTowers = 0;
    public GameObject firstPlaceholder;
    public GameObject secondPlaceholder;

    private GUI_PopupParser towerPopup;
    /// <summary>
    /// Read from the counter on first use and cached, so later reads give the same answer.
    /// </summary>
    private bool? isTrainingMission_ = null;
    private bool isTrainingMission {
        get
        {
            if (!isTrainingMission_.HasValue)
            {
                isTrainingMission_ = StatisticsController.instance.getCounterValue(StatisticsController.Counters.LevelTraining2) == 0;
            }
            return isTrainingMission_.Value;
        }
    }
    private bool isFirstUpdate = true;

    public Wave[] originalWaves;
    public Wave[] altWaves;

    // Use this for initialization
    protected void Start()
    {

        if (isTrainingMission)
        {
            GUI_BuildMenu.instance.onBuildTower += towerIsBuilded;
            WavesManager.instance.onWaveStartedEvent += waveStart;
            StartCoroutine(changeTowersList("MagicTower"));
        }

    }

    protected IEnumerator changeTowersList(string towersList)
    {

        yield return null;
        yield return null;

        var towersArray = towersList.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        System.Array.Resize(ref GameSettings.instance.availableTowers, towersArray.Length * 3);
        System.Array.Clear(GameSettings.instance.availableTowers, 0, GameSettings.instance.availableTowers.Length);
        var towers = TheGame.instance.objectsLibrary.towers;
        for (int i = 0; i < towersArray.Length; i++)
        {
            GameSettings.instance.availableTowers[(i * 3)] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl1")));
            GameSettings.instance.availableTowers[(i * 3) + 1] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl2")));
            GameSettings.instance.availableTowers[(i * 3) + 2] = TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>(Array.Find(towers, obj => obj.Contains(towersArray[i] + "_lvl3")));
        }

        GameSettings.instance.saveNewTowers();

    }

    protected void Update()
    {
        if (isFirstUpdate)
        {
            if (isTrainingMission)
            {
                GUI_Startwave.instance.hideStartWave(true);
                StartCoroutine(showPopup());
            }
            isFirstUpdate = false;
        }
    }

    protected IEnumerator showPopup()
    {
        yield return new WaitForSeconds(0.5f);
        // The popup points at the first placeholder until one tower is built.
        Array.Find(PopupList.instance.popups, obj => obj.popupId == "Training_2").objectiveGO = (buildedTowers == 0 ? firstPlaceholder : secondPlaceholder);
        towerPopup = PopupList.instance.showPopup("Training_2", true).GetComponent<GUI_PopupParser>();
    }

    void waveStart(Wave currentWave)
    {
        StartCoroutine(waitForWaveDie(currentWave));
    }

    void firstWaveSpawn(EnemyBase enemy)
    {
        enemy.health = 150;
        // Speed is raised by 60%, e.g. 5 becomes 8.
        enemy.speed += enemy.speed * 0.6f;
    }
    void secondWaveSpawn(EnemyBase enemy)
    {
        enemy.health = 135;
    }

    System.Collections.IEnumerator waitForWaveDie(Wave curWave)
    {
        // The tower count at wave start picks the spawn handler; at two towers this is the last
        // wave handled, so waveStart is removed.
        if (buildedTowers == 1)
        {
            curWave.onEnemySpawn += firstWaveSpawn;
        }
        if (buildedTowers == 2)
        {
            curWave.onEnemySpawn += secondWaveSpawn;
            WavesManager.instance.onWaveStartedEvent -= waveStart;
        }

        yield return new WaitForSeconds(1f);
        while (UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length > 0)
            yield return null;

        // With two towers built, clearing the wave swaps the original waves back and ends the
        // tutorial steps.
        if (buildedTowers >= 2)
        {
            changeWaves(WavesManager.instance, true);
            yield break;
        }
        yield return new WaitForSeconds(1f);

        Tips.Tip towerTip = Array.Find(Tips.instance.tips, obj => obj.tipName == "Towers_5");
        towerTip.tipType = Tips.Tip.TipType.Tip;
        Tips.instance.createNewTip(towerTip);
        yield return new WaitForSeconds(1f);
        StartCoroutine(changeTowersList("SlowTower"));
        StartCoroutine(showPopup());

    }

    void towerIsBuilded()
    {
        GUI_Startwave.instance.showStartWave(true);

        if (towerPopup != null)
            towerPopup.Hide();

        buildedTowers++;

        // string.Empty splits to no names, so the tower list shrinks to zero until the next list
        // is set.
        if (buildedTowers >= 2)
            StartCoroutine(changeTowersList("MortarTower;UnitsTower;GunTower;MagicTower;SlowTower"));
        else
            StartCoroutine(changeTowersList(string.Empty));
    }

    public void SetAltWaves(WavesManager waveManager)
    {
        if (isTrainingMission)
        {
            changeWaves(waveManager); 
        }
    }

    void changeWaves(WavesManager waveManager,bool isReturn=false)
    {
        // Pairs the arrays by index up to the shorter length and finds waves by name. On return
        // the alt names are looked up and the originals are put back and marked as everybody out.
        // Names not found are skipped.
        for (int i = 0; i < originalWaves.Length && i < altWaves.Length; ++i)
        {
            int index = -1;
            index = Array.FindIndex(waveManager.waves, wave => wave.name == (isReturn ? altWaves[i].name : originalWaves[i].name));
            if (index >= 0)
            {
                waveManager.waves[index] = isReturn ? originalWaves[i] : altWaves[i];
                if(isReturn)
                    originalWaves[i].markAsEverybodyOut();
            }
        }
    }
}
