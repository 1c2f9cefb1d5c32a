/*
 * Starts enemy waves in order, either when a wave's timer runs out or on demand. It counts enemies
 * and records the state before each main wave so play can be rewound to it. A snapshot holds
 * money, health, towers, live enemies, the state of any additional wave managers, and extra data
 * added by onMakeSnapshot handlers. rewindToSnapshot restores the instant values at once and
 * rebuilds towers and enemies in a coroutine. The singleton is found by scene object name and, for
 * generated Softcore levels, may have its waves replaced. WavesManager_add subclasses skip
 * snapshots and statistics and are restored through the main manager's snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WavesManager : MonoBehaviour {
	public enum StateType {
		Playing = 0,
		NoMoreWaves,
	}

	/// <summary>
	/// Seconds added to each restored additional manager's start time, so they do not launch during
	/// the rewind.
	/// </summary>
	private const float rewindEffectTime = 7f;

	public class PlaceholderInfo {
		public PlaceholderInfo(Placeholder placeholder, string towerName, object extra) {
			this.placeholder = placeholder;
			this.towerName = towerName;
			this.extra = extra;
		}

		public Placeholder placeholder { get; set; }
		public string towerName { get; set; }
		public object extra { get; set; }
	}

	public class EnemyInfo {
		public string enemyName { get; set; }
		public Vector3 position { get; set; }
		public object extra { get; set; }
	}

	public class ExtraWaveManagerSnapshot {
	        public int waveIndex { get; set; }
	        public float timeToStart { get; set; }
	        public StateType state { get; set; }
	}
	
	public class WaveSnapshot {
		public WaveSnapshot() {
			extra = new Dictionary<string, object>();
		}

		public int money { get; set; }
		public int health { get; set; }
		public float nextWaveTime { get; set; }
		public Placeholders.PlaceholdersState placeholders { get; set; }
		public EnemyInfo[] enemies { get; set; }
	        public ExtraWaveManagerSnapshot[] extraWaveManagers { get; set; }
        	public Dictionary<string, object> extra { get; set; }
	}

	private static WaveManagerGenerator managerGenerator_ = null;
	/// <summary>
	/// Built once and kept in a static field, so every manager shares the first generator created
	/// from the game's enemy library.
	/// </summary>
	private static WaveManagerGenerator managerGenerator
	{
		get
		{
			if (managerGenerator_ == null)
				managerGenerator_ = new WaveManagerGenerator(TheGame.instance.objectsLibrary.enemies);

			return managerGenerator_;
		}
	}

    public int maxTimeMachineCost = 500;

    public float infernoHealthMod = 1.75f;

    public Dictionary<int, StatEvent> bulkedStartWave = new Dictionary<int, StatEvent>();

    public int totalWaves
    {
        get
        {
            return waves.Length;
        }
    }

    /// <summary>
    /// A 1-based number for display. currentWave_ advances as each wave starts, so with 5 waves,
    /// starting index 1 leaves currentWave_ 2 and this shows 2. Before any wave it shows 1, and
    /// after the last it shows 5.
    /// </summary>
    public int waveToShow
    {
        get
        {
            if (State == StateType.NoMoreWaves)
                return waves.Length;

            return currentWave_ == 0 ? 1 : currentWave_;
        }
    }

    public int currentWave
    {
        get
		{
			return currentWave_;
		}
    }

    public Wave[] waves;

	public WavesManager_add[] additionalWaveManager;

	public MonoBehaviour altWavesController;
	
    [HideInInspector]
    public Wave inProgressWave;

    /// <summary>
    /// One slot per wave index, filled when that wave starts; slots for waves never started stay
    /// null and rewinds to them are ignored.
    /// </summary>
    protected WaveSnapshot[] snapshots_;

    protected int currentWave_ = 0;
    protected float nextWaveTime_;

    protected int totalEnemiesCount_ = 0;
    protected int enemiesCount_;
    protected int enemiesDie_ = 0;

    protected Dictionary<string, GameObject> enemiesOnMap_; // name to prefab
    public Dictionary<string, GameObject> enemiesOnMap
    {
        get
        {
            // Built on first use; when several prefabs share a name, the first one met in wave
            // order is kept.
            if (enemiesOnMap_ == null)
                enemiesOnMap_ = getEnemiesOnMap();

            return enemiesOnMap_;
        }
    }

    public int enemiesCount
    {
        get
        {
            return enemiesCount_;
        }
    }
    public int enemiesDie
    {
        get
        {
            return enemiesDie_;
        }
    }

    protected Dictionary<string, GameObject> getEnemiesOnMap()
    {
        Dictionary<string, GameObject> result = new Dictionary<string, GameObject>();
        foreach (Wave wave in waves)
        {
            foreach (Division division in wave.divisions)
            {
                foreach (GameObject prefab in division.units)
                {
                    if (!result.ContainsKey(prefab.name))
                        result.Add(prefab.name, prefab);
                }
            }
        }
        return result;
    }

    public GameObject enemyByName(string unitName)
    {

        if (!enemiesOnMap.ContainsKey(unitName))
            return null;

        // The key check uses this object's map, but the lookup reads the singleton's map.
        return instance.enemiesOnMap[unitName];
    }

    PlaceholderInfo towerToPlaceholderInfo(GameObject towerGameObject)
    {
        TowerBase tower = towerGameObject.GetComponent<TowerBase>();

        if (tower == null)
            return null;

        // The tower's parent must carry the Placeholder it stands on.
        return new PlaceholderInfo(towerGameObject.transform.parent.GetComponent<Placeholder>(), towerGameObject.name, tower.getSharedData());
    }

    EnemyInfo enemyToEnemyInfo(HumanBase human)
    {
        return new EnemyInfo
        {
            position = human.transform.position,
            enemyName = human.name,
            extra = human.saveState(),
        };
    }

    /// <summary>
    /// Records the state just before wave currentWave_ launches. StartWaveNow calls this before
    /// advancing the index, so slot N always means "about to start wave N". Start timers are stored
    /// as remaining seconds rather than absolute times so they can be restored relative to a later
    /// Time.time.
    /// </summary>
    protected void createSnapshot()
    {
        WaveSnapshot snapshot = new WaveSnapshot();

        snapshot.money = GameSettings.instance.money;
        snapshot.health = GameSettings.instance.health;

        snapshot.nextWaveTime = nextWaveTime_ - Time.time;

        snapshot.placeholders = Placeholders.instance.saveState();

        var enemies = from enemy in UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies) select enemyToEnemyInfo(enemy);
        snapshot.enemies = enemies.ToArray();

		if (onMakeSnapshot != null)
			onMakeSnapshot(snapshot);
		
		if (additionalWaveManager != null && additionalWaveManager.Length > 0) {
			snapshot.extraWaveManagers = new ExtraWaveManagerSnapshot[additionalWaveManager.Length];
			for (int i=0; i < additionalWaveManager.Length; i++) {
				ExtraWaveManagerSnapshot wm = new ExtraWaveManagerSnapshot();
				WavesManager_add addWM = (WavesManager_add)additionalWaveManager[i];
				snapshot.extraWaveManagers[i] = wm;
				wm.waveIndex = addWM.currentWave;
				wm.timeToStart = addWM.nextWaveTime - Time.time;
				wm.state = addWM.State;
			}
		}
		
        snapshots_[currentWave_] = snapshot;
    }

    /// <summary>
    /// Rolls the game back to the moment before wave waveIndex. Example: at currentWave_ 4,
    /// rewinding to 2 resets waves 2, 3 and 4, sets currentWave_ to 2, and schedules wave 2 at now
    /// plus its timeToStart. Money and health return immediately, while towers and enemies come
    /// back two fixed updates later.
    /// </summary>
    public void rewindToSnapshot(int waveIndex)
    {
        WaveSnapshot snapshot = snapshots_[waveIndex];

        if (snapshot == null)
            return;

        if (onBeforeWaveRewind != null)
            onBeforeWaveRewind(waveIndex);

        // Восстановить деньги и жизни
        GameSettings.instance.money = snapshot.money;
        GameSettings.instance.health = snapshot.health;

        // Сброс всех волн после указанной
        for (int i = waveIndex; i <= currentWave_; ++i)
            waves[i].resetWave();

        // Удалить всех врагов
        UnitsLayer.instance.recycleAll(UnitsLayer.liveActualEnemies);

        currentWave_ = waveIndex;
        inProgressWave = waves[currentWave_];
        // The main manager restarts its timer from the wave's configured timeToStart, not from the
        // remaining time saved in the snapshot.
        nextWaveTime_ = Time.time + inProgressWave.timeToStart;

        // State changes
        State = StateType.Playing;

        GUI_Startwave.instance.updateButtons(waves[currentWave_]);
		
		// Доп WavesManager-ы
		
		if (additionalWaveManager != null && additionalWaveManager.Length > 0) {
			for (int i=0; i < additionalWaveManager.Length; i++) {
				// The snapshot's array was sized from this same additionalWaveManager list, so the
				// indexes match only if the list has not changed since the snapshot was taken.
				ExtraWaveManagerSnapshot wm = snapshot.extraWaveManagers[i];
				WavesManager_add addWM = (WavesManager_add)additionalWaveManager[i];
				
				for (int j = wm.waveIndex; j <= addWM.currentWave_; ++j)
            		addWM.waves[j].resetWave();
			            	
	        	addWM.currentWave_ = wm.waveIndex;
	        	addWM.inProgressWave = addWM.waves[addWM.currentWave_];
	        	((WavesManager)addWM).State = wm.state;
				
				Landmark_Desert_2_2 landmark = FindObjectOfType(typeof(Landmark_Desert_2_2)) as Landmark_Desert_2_2;
				
	        	// Example: saved remaining 3 s, rewind effect 7 s, landmark
	        	// preWaveBackgroundUnitsTime 5 s gives 3 + 7 + (5 − 3) = 12 s from now. The setter
	        	// also writes this value into the current wave's timeToStart.
	        	addWM.nextWaveTime = wm.timeToStart + Time.time + rewindEffectTime +
							((landmark != null && landmark.preWaveBackgroundUnitsTime > wm.timeToStart) ? landmark.preWaveBackgroundUnitsTime - wm.timeToStart : 0);
			}
		}
		
        StartCoroutine(delayedUnitsAndTowersBuild(snapshot, waveIndex));
    }

    /// <summary>
    /// Towers and enemies are rebuilt only after two fixed-update steps have passed since the
    /// recycle and wave resets. onRewindToSnapshot fires after the rebuild.
    /// </summary>
    IEnumerator delayedUnitsAndTowersBuild(WaveSnapshot snapshot, int waveIndex)
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();

        Placeholders.instance.loadState(snapshot.placeholders);

        // Создать всех врагов
        if (snapshot.enemies != null)
        for (int i = 0; i < snapshot.enemies.Length; ++i)
        {
            var enemy = snapshot.enemies[i];
            var unit = UnitsLayer.instance.SpawnUnit(enemyByName(enemy.enemyName), enemy.position, true);
            unit.restoreState(enemy.extra);
        }

        if (onRewindToSnapshot != null)
            onRewindToSnapshot(waveIndex, snapshot);
    }

    public event System.Action<int> onBeforeWaveRewind;
    public event System.Action<WaveSnapshot> onMakeSnapshot;
    public event System.Action<int, WaveSnapshot> onRewindToSnapshot;
    public event System.Action<Wave> onWaveStartedEvent;
    
    /// <summary>
    /// Launches the current wave and returns it. On the main manager it first takes the screenshot
    /// and snapshot; an additional manager skips both and returns null once the level is complete.
    /// After launching, the last wave sets NoMoreWaves; any other wave advances the index and
    /// schedules the next one from its timeToStart.
    /// </summary>
    public Wave StartWaveNow()
    {
		if(GetType() == typeof(WavesManager_add)){
			if(TheGame.instance.levelComplete)
        		return null;	
		}else{
        	TimewrapEffect.instance.createScreenshot();
        	createSnapshot();
		}

        inProgressWave = waves[currentWave_];
        inProgressWave.StartWave();
        onWaveStarted(inProgressWave);

        // State changes
        if (currentWave_ + 1 == waves.Length)
        {
            State = StateType.NoMoreWaves;
        }
        else
        {
            currentWave_++;
            nextWaveTime_ = Time.time + waves[currentWave_].timeToStart;
        }
        AudioManager.instance.playSound("commonSFX/waveStart", this.gameObject);

        if (GetType() != typeof(WavesManager_add)) {
			OnlineStat_StartWave(waveToShow);
		}
			
        GUI_Info.instance.changeWave(null);

        return inProgressWave;
    }

    /// <summary>
    /// Keeps one start event per wave number, so a wave started again after a rewind replaces its
    /// earlier event.
    /// </summary>
    protected virtual void OnlineStat_StartWave(int waveIdx) {
		StatEvent startWaveEvent = new StatEvent("wave.start", 
			GameSettings.instance.levelIndex, GameSettings.instance.health, StatEvent.groupGold(GameSettings.instance.money), StatisticsController.instance.getCounterValue(string.Format("{0}_{1}", Application.loadedLevelName, GameSettings.modeSettings.modeType)), waveIdx, 0, true
		);

		if (bulkedStartWave.ContainsKey(waveIdx))
			bulkedStartWave[waveIdx] = startWaveEvent;
		else
			bulkedStartWave.Add(waveIdx, startWaveEvent);
	}

    void Start()
    {
        // Any copy whose name differs from the singleton's deactivates itself, unless it is an
        // additional manager.
        if (instance.name != name && GetType() != typeof(WavesManager_add))
        {
            gameObject.SetActive(false);
            return;
        }
			
        if (waves.Length > 0)
            snapshots_ = new WaveSnapshot[waves.Length];

        nextWaveTime_ = Time.time + waves[currentWave_].timeToStart;

        foreach (var wave in waves)
            totalEnemiesCount_ += wave.UnitsCount;

        // Starts from every unit in every wave; DecreaseEnemiesCount counts it down.
        enemiesCount_ = totalEnemiesCount_;
    }

    public void DecreaseEnemiesCount()
    {
        enemiesCount_--;
    }

    public void addDieEnemy()
    {
        enemiesDie_++;
    }

    public Wave peekNextWave()
    {
        if (currentWave_ + 1 < waves.Length)
            return waves[currentWave_ + 1];

        return null;
    }

    public StateType State { get; private set; }

    public bool hasUnits
    {
        get
        {
            for (int i = 0; i < waves.Length; i++)
            {
                if (waves[i].hasUnits)
                    return true;
            }
            return false;
        }
    }

    void Update()
    {
        // Only waves marked Immediately start on their timer; any other start condition waits for
        // a StartWaveNow call from elsewhere.
        if (State == StateType.Playing && Time.time >= nextWaveTime_ && waves[currentWave].startCondition == Wave.WaveStartCondition.Immediately)
			StartWaveNow();
    }


    private static WavesManager instance_;
    public static WavesManager instance
    {
        get
        {
            if (instance_ == null)
            {
                // Softcore looks up "WavesManager" and every other mode looks up
                // "WavesManager_Hardcore". If neither is found, this returns null and searches
                // again on the next read.
                GameObject exist = GameObject.Find("WavesManager" + (GameSettings.modeSettings.modeType == "Softcore" ? string.Empty : "_Hardcore"));
                if (exist != null)
                {
                    instance_ = exist.GetComponent<WavesManager>();
					if(instance_.altWavesController != null)
					{
						// instance_ is already set at this point, so this nested read returns it
						// without searching again.
						IAltWavesController altController = instance.altWavesController as IAltWavesController;
						altController.SetAltWaves(instance_);
					}
					
                    if (GameSettings.modeSettings.modeType == "Softcore" && GameSettings.modeSettings.modeId > 0)
                    {
                        var factory = new GameGenerator.GameGeneratorFactory();
                        var generator = factory.create();
                        var generatedLevel = generator.generateLevel(Application.loadedLevelName, GameSettings.modeSettings.modeId);
                        // The generator may replace instance_ through ref; the generated level's
                        // money becomes both the current and the starting amount.
                        managerGenerator.ChangeWaveManager(ref instance_, generatedLevel);
                        GameSettings.instance.money = generatedLevel.money;
                        GameSettings.instance.moneyAtTheBeginnig = generatedLevel.money;
                    }
                }
            }

            return instance_;
        }
    }

    void onWaveStarted(Wave wave)
    {
        if (onWaveStartedEvent != null)
            onWaveStartedEvent(wave);
    }

    [ContextMenu("Calc Weight")]
    public float CalcWeight()
    {
        float sumPath = 0.0f;
        foreach (var wave in waves)
        {
            foreach (var division in wave.divisions)
            {

                for (int index = 0; index < division.units.Length; ++index)
                {
                    foreach (var unit in TheGame.gameGeneratorParameters.units)
                    {
                        if (unit.name == division.units[index].name)
                            sumPath += unit.weight;

                    }
                }
            }
        }
        Debug.Log(sumPath);
        return sumPath;
    }
}
