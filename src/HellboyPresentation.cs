/*
 * Runs a one-time Hellboy cutscene while the HellboyInGame counter is still zero. Start swaps
 * altWave in for waveToReplace and delays the wave after it. When altWave starts, its spawned
 * enemies are changed and renamed with a "_custom" suffix, and the trigger is switched on. The
 * first such enemy to reach the trigger starts HellboyCutScene. That coroutine moves and zooms the
 * camera, spawns Hellboy and waits until no live enemies remain, then restores the camera, GUI,
 * ability button and waves. Update keeps the camera on camTarget while the coroutine has it set.
 */
using UnityEngine;
using System.Collections;
using System;

public class HellboyPresentation : MonoBehaviour
{
    public int damage = 500;
    public float hellboyVanishDelay = 2.5f;

    /// <summary>
    /// Fraction of original health added to each altered enemy, e.g. originalHealth 200 with 0.5
    /// adds 100.
    /// </summary>
    public float enemyHealthOverload = 0.5f;
    public float camTranslateTime = 1.5f;
    public Vector3 shake = new Vector3(1, 1, 1);
    public float shakeTime = 3f;

    private const string hellboyAbilityName = "Hellboy";
    public GameObject waveToReplace;
    public GameObject altWave;
    public string tipAbilityName;
    /// <summary>
    /// While set, Update scrolls the camera to this object every frame; the cutscene sets it to
    /// Hellboy and clears it before zooming out.
    /// </summary>
    private GameObject camTarget = null;
    private bool activatePresentation;
    private bool firstUpdate = true;
    private GameObject abilityButton;
    private bool _isShowHellboy;


    private void Start()
    {
        // The counter is incremented at the end of the cutscene, so the presentation is prepared
        // only while it is still zero.
        activatePresentation = StatisticsController.instance.getCounterValue(StatisticsController.Counters.HellboyInGame) == 0;
        if (activatePresentation)
            preparePresentation();
        
        // The trigger stays off until altWave starts, so enemies from earlier waves cannot start
        // the cutscene.
        collider.enabled = false;
    }

    void Update()
    {
        // On the first frame the Hellboy ability button is shifted -70 on z; the cutscene's final
        // MoveBy of +70 puts it back.
        if (activatePresentation && firstUpdate)
        {
            var ability = Array.Find(Abilities.instance.abilitiesList, obj => obj.name == hellboyAbilityName);

            if (ability != null)
            {
                abilityButton = ability.GetComponent<Ability>().uiButton;
                abilityButton.transform.Translate(0, 0, -70);
            }
            firstUpdate = false;
        }

        if (camTarget != null)
            Camera.main.GetComponent<Zoom>().addScrollAbsolute(camTarget.transform.position.x, camTarget.transform.position.z);
    }

    /// <summary>
    /// Reacts only to altWave: turns on the trigger and hooks enemySpawn on each of its divisions.
    /// </summary>
    private void waveStart(Wave currentWave)
    {
        if (currentWave == altWave.GetComponent<Wave>())
        {
            collider.enabled = true;
            foreach (var division in currentWave.divisions)
            {
                // Removing before adding leaves at most one enemySpawn handler per division if
                // this wave starts again.
                division.onEnemySpawn -= enemySpawn;
                division.onEnemySpawn += enemySpawn;
            }
        }
    }

    private void enemySpawn(EnemyBase enemy)
    {
        // A Paladin gets Cast clips that loop 100 cycles, and abilities that target only itself
        // with zero power and a 1000 cast delay.
        if (enemy.name == "Paladin")
        {
            HumanBase.AnimationParameters paladinCast = Array.Find(enemy.animationParameters, obj => obj.animationName == "Cast");
            if (paladinCast != null)
            {
                for (int i = 1; i <= paladinCast.directionsCount; i++)
                {
                    // Cast clips are expected to be named Cast_1 up to Cast_directionsCount, one
                    // per direction.
                    Array.Find(enemy.sprite.animations, obj => obj.name == ("Cast_" + i)).loopCycles = 100;
                }
            }

            enemy.GetComponent<MobsAbilities>().onSelfOnly = true;
            enemy.GetComponent<MobsAbilities>().castDelay = 1000f;
            enemy.GetComponent<MobsAbilities>().abilityPower = 0f;
        }
        // Integer division, so a reward of 25 becomes 12; health adds the rounded-up fraction,
        // e.g. originalHealth 101 with 0.5 adds 51.
        enemy.reward = enemy.reward / 2;
        enemy.health += Mathf.CeilToInt(enemy.originalHealth * enemyHealthOverload);
        // The "_custom" suffix is what OnTriggerEnter tests and how the cutscene finds
        // "Paladin_custom".
        enemy.name += "_custom";
    }

    private void OnTriggerEnter(Collider other)
    {
        // The flag and the disabled collider keep the cutscene to a single start.
        if (other.gameObject.tag == Tag.Enemy && other.gameObject.name.Contains("custom") && !_isShowHellboy)
        {
            _isShowHellboy = true;
            StartCoroutine("HellboyCutScene");
            collider.enabled = false;
        }
    }

    private IEnumerator HellboyCutScene()
    {
        // Kept so the camera can zoom back to this size afterwards.
        float maxCamSizeDefault = Camera.main.orthographicSize;
        Camera.main.GetComponent<InputController>().isInput = false;
        GUI_Info.instance.setGameSpeed(1);
        
        
        // The camera position is tweened as a value and sent to camPositionChange, which scrolls
        // through Zoom instead of moving the transform.
        Hashtable showParamsCamPos = iTween.Hash("from", Camera.main.transform.position, "to", transform.position, "time", camTranslateTime, "onupdate", "camPositionChange", "onupdatetarget", gameObject);
        iTween.ValueTo(Camera.main.gameObject, showParamsCamPos);

        Hashtable showParamsZoom = iTween.Hash("from", maxCamSizeDefault, "to", Camera.main.GetComponent<Zoom>().minimumSize, "time", camTranslateTime, "onupdate", "camZoomChange", "onupdatetarget", gameObject);
        iTween.ValueTo(Camera.main.gameObject, showParamsZoom);

        GUI_InGame.hideGui(true, true, false);

        // The shake and the Hell cut-out begin 0.25 seconds before the camera arrives.
        yield return new WaitForSeconds(camTranslateTime - 0.25f);
        Hashtable shakeParam = iTween.Hash("amount", new Vector3(1, 0, 1), "time", shakeTime);
        iTween.ShakePosition(Camera.main.gameObject, shakeParam);
        transform.FindChild("Hell").GetComponent<TimedCutOut>().Show(shakeTime);

        // The paladin is made to cast only when exactly one "Paladin_custom" unit exists.
        HumanBase[] paladin = UnitsLayer.instance.GetUnits(obj => obj.name == "Paladin_custom");
        if (paladin.Length == 1)
        {
            paladin[0].GetComponent<MobsAbilities>().buffedTime = 30;
            paladin[0].stopFighting(true);
            paladin[0].changeState(HumanBase.UnitState.Cast, true);
        }
        
        // Hellboy spawns one second before the shake ends.
        yield return new WaitForSeconds(shakeTime - 1f);

        GameObject hellboyGO = TheGame.instance.objectsLibrary.getObjectByPath("Objects/Units/Hellboy/Hellboy");
        HellboyUnit hellboy = UnitsLayer.instance.SpawnUnit(hellboyGO, transform.position, true).GetComponent<HellboyUnit>();
        hellboy.damage = new DamageRange(damage,damage);
        hellboy.radius = 500;
        camTarget = hellboy.gameObject;

        // Checked once per second, so Hellboy stays up to one extra second after the last enemy
        // dies.
        while (UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length > 0)
            yield return new WaitForSeconds(1f);

        yield return new WaitForSeconds(hellboyVanishDelay);

        hellboy.DestroyUnit();
        camTarget = null;
        float zoomOutTime = 2f;

        // This tween runs on this object, so camZoomChange gets its updates without an
        // onupdatetarget.
        Hashtable showParamsZoomOut = iTween.Hash("from", Camera.main.orthographicSize, "to", maxCamSizeDefault, "time", zoomOutTime, "onupdate", "camZoomChange");
        iTween.ValueTo(gameObject, showParamsZoomOut);

        // The camera returns to a fixed point, not to where it was before the cutscene.
        Hashtable showParamsCamPosOut = iTween.Hash("from", Camera.main.transform.position, "to", new Vector3(400, 0, 285), "time", zoomOutTime, "onupdate", "camPositionChange", "onupdatetarget", gameObject);
        iTween.ValueTo(Camera.main.gameObject, showParamsCamPosOut);

        GUI_InGame.showGui(true, true);
        transform.FindChild("Hell").GetComponent<TimedCutOut>().Hide(zoomOutTime);
        yield return new WaitForSeconds(zoomOutTime);

        Camera.main.GetComponent<InputController>().isInput = true;
        // The tip named by tipAbilityName is switched to a normal Tip before it is shown.
        Tips.Tip hellboyTip = Array.Find(Tips.instance.tips, obj => obj.tipName == tipAbilityName);
        
        hellboyTip.tipType = Tips.Tip.TipType.Tip;
        
        Tips.instance.createNewTip(hellboyTip);

        iTween.MoveBy(abilityButton, new Vector3(0, 0, 70f), 1f);

        // Restores the waves before the counter is raised, so the presentation will not be
        // prepared again.
        presentationEnd();

        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.HellboyInGame, 1);
        StatisticsController.instance.addToList(StatisticsController.Lists.Abilities, hellboyAbilityName);
    }

    private void camZoomChange(float newZoom)
    {
        Camera.main.GetComponent<Zoom>().changeZoomAbsolute(newZoom);
    }
    private void camPositionChange(Vector3 newPosition)
    {
        Camera.main.GetComponent<Zoom>().addScrollAbsolute(newPosition.x, newPosition.z);
    }

    /// <summary>
    /// Requires waveToReplace to be in the wave list and not last, because the next wave is delayed
    /// by 100 and its button hidden; presentationEnd undoes both.
    /// </summary>
    private void preparePresentation()
    {
        int waveIdx = Array.FindIndex(WavesManager.instance.waves, obj => obj == waveToReplace.GetComponent<Wave>());
        WavesManager.instance.waves[waveIdx] = altWave.GetComponent<Wave>();
        WavesManager.instance.waves[waveIdx].showButton = Wave.ShowButtonCondition.NoEnemies;
        WavesManager.instance.waves[waveIdx + 1].timeToStart += 100;
        WavesManager.instance.waves[waveIdx + 1].showButton = Wave.ShowButtonCondition.DontShow;

        WavesManager.instance.onWaveStartedEvent -= waveStart;
        WavesManager.instance.onWaveStartedEvent += waveStart;
    }

    /// <summary>
    /// Starts the next wave at once, puts waveToReplace back marked as everybody out, undoes the
    /// 100 delay, restores the PrevWaveOut button and unhooks waveStart.
    /// </summary>
    private void presentationEnd()
    {
        WavesManager.instance.StartWaveNow();

        int waveIdx = Array.FindIndex(WavesManager.instance.waves, obj => obj == altWave.GetComponent<Wave>());
        WavesManager.instance.waves[waveIdx] = waveToReplace.GetComponent<Wave>();
        WavesManager.instance.waves[waveIdx].markAsEverybodyOut();
        WavesManager.instance.waves[waveIdx + 1].timeToStart -= 100;
        WavesManager.instance.waves[waveIdx + 1].showButton = Wave.ShowButtonCondition.PrevWaveOut;

        WavesManager.instance.onWaveStartedEvent -= waveStart;
    }
}
