/*
 * Central game controller for a Unity tower-defense game: it creates shared services on first use,
 * runs the win and loss flow of a level, and switches scenes through a fade. Enemy death and
 * escape callbacks change money and health, then call checkWinCondition, which leads to
 * OnLevelCompleted or OnLevelFailed. Those two methods read stored stars, build awards, update
 * StatisticsController and achievements, and queue online stat events that
 * OnlineStat_SendAllEvents then flushes. Static Time.timeScale state is shared by gameSpeed and
 * pause, and LoadLevel depends on a one-shot Fader.onComplete subscription.
 */
using System;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Accessed through the lazily created instance singleton; the private constructor stops any other
/// construction.
/// </summary>
public class TheGame : ILevelManager
{
	public const string MainMenuName = "MainMenu";

    private const string goLibraryPath = "ObjectLibrary";

    public const string buildConfigurationFileName = "configuration";

    private const string gameModeSettingsFilePath = "Settings/GameModeSettings";

    private const string objectsMetaJson = "Objects/objectsMeta";

    public static Localization localization = new Localization();

    public static string sceneToLoad;

    /// <summary>
    /// Seconds used both for the sound fade and for the screen fade in LoadLevel, so audio and
    /// picture finish together.
    /// </summary>
    private static float loadingDelay = 1f;

    private bool levelComplete_;

    private GameObjectsLibrary objectsLibrary_;

    public static bool firstLaunch = true;

    /// <summary>
    /// Starts at -1 before any mission ends; OnLevelCompleted stores the counted award stars and
    /// OnLevelFailed stores 0.
    /// </summary>
    public static int lastMissionStarsCount = -1;

    private float sfxVolume;

    /// <summary>
    /// Backing flag for the end of a level. Setting it to true also removes every TimewrapEffect
    /// screenshot, and OnLevelCompleted uses it as a guard so the win flow runs once.
    /// </summary>
    public bool levelComplete
    {
        get
        {
            return levelComplete_;
        }
        set
        {
            levelComplete_ = value;

            if (value && TimewrapEffect.instance != null)
            {
                TimewrapEffect.instance.DestroyAllScreenshots();
            }
        }
    }

    public int currentLevelIndex
    {
        get
        {
            return GameSettings.instance.levelIndex;
        }
    }

    public int levelsCount
    {
        get
        {
            return 15;
        }
    }

    /// <summary>
    /// The library prefab is instantiated from Resources on first access and only its
    /// GameObjectsLibrary component is cached, so later calls reuse that one scene object.
    /// </summary>
    public GameObjectsLibrary objectsLibrary
    {
        get
        {
            if (objectsLibrary_ == null)
            {
                GameObject lib = (GameObject)GameObject.Instantiate(Resources.Load(goLibraryPath));

                objectsLibrary_ = lib.GetComponent<GameObjectsLibrary>();
            }

            return objectsLibrary_;
        }
    }

    #region Static

    private TheGame()
    {
    }

    private static GameModeSettings[] gameModeSettings_ = null;

    /// <summary>
    /// Deserialized from the JSON resource on first read and cached. stat_WinLevel relies on its
    /// length: the last entry is excluded from the all-modes star check and Length - 2 marks the
    /// mode that earns the _Hell achievement.
    /// </summary>
    public static GameModeSettings[] gameModeSettings
    {
        get
        {
            if (gameModeSettings_ == null)
            {
                gameModeSettings_ = ResourcesJSonDeserializer.ReadJSonFromFile<GameModeSettings[]>(gameModeSettingsFilePath);
            }

            return gameModeSettings_;
        }
    }

    private static ObjectsMeta objectsMeta_ = null;

    /// <summary>
    /// Loads the objects meta TextAsset from Resources and parses its text with JsonFx once, then
    /// serves the cached object.
    /// </summary>
    public static ObjectsMeta objectsMeta
    {
        get 
        {
            if (objectsMeta_ == null)
            {
                var obj = Resources.Load(objectsMetaJson) as TextAsset;
                objectsMeta_ = JsonFx.Json.JsonReader.Deserialize<ObjectsMeta>(obj.text);
            }

            return objectsMeta_;
        }
    }

    private static float gameSpeed_ = 1.0f;

    /// <summary>
    /// Setting the speed also writes Time.timeScale directly, so a change made while paused
    /// replaces the zero scale until pause is written again.
    /// </summary>
    public static float gameSpeed
    {
        get { return gameSpeed_; }

        set
        {
            gameSpeed_ = value;
            Time.timeScale = value;
        }
    }
    
    
    private static bool pause_ = false;

    /// <summary>
    /// Pausing sets Time.timeScale to 0, and unpausing restores the current gameSpeed. Only when a
    /// "GUI_InGame" object exists does it also turn the InputController off while paused and fade
    /// the SFX over half a second, so this is safe to call in scenes that have no in-game GUI.
    /// </summary>
    public static bool pause
    {
        get
        {
            return pause_;
        }

        set
        {
            pause_ = value;
            Time.timeScale = pause_ ? 0 : gameSpeed;

            var inGameGUI = GameObject.Find("GUI_InGame");
            
            if (inGameGUI != null)
            {
                ((UnityEngine.Object.FindObjectOfType(typeof(InputController)) as InputController)).enabled = !value;

                if (value)
                {
                    AudioManager.instance.fadeInSFX(0.5f);
                }
                else
                {
                    AudioManager.instance.fadeOutSFX(0.5f);
                }
            }
        }
    }

    private static TheGame instance_;

    /// <summary>
    /// Creates the single TheGame on first access; the remaining static properties in this region
    /// follow the same create-once-and-cache pattern.
    /// </summary>
    public static TheGame instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new TheGame();
            }

            return instance_;
        }
    }

    private static IAsyncHttpClient httpClient_;
    public static IAsyncHttpClient httpClient
    {
        get
        {
            if (httpClient_ == null)
            {
                httpClient_ = new AsyncHttpClient();
            }

            return httpClient_;
        }
    }

    private static ILog log_;
    public static ILog log
    {
        get
        {
            if (log_ == null)
            {
                log_ = new UnityLog();
            }

            return log_;
        }
    }

    private static PandaService pandaService_;
    public static PandaService pandaService
    {
        get
        {
            if (pandaService_ == null)
            {
                var factory = new PandaServiceFactory();

                pandaService_ = factory.create();

            }

            return pandaService_;
        }
    }

    private static ServicesConfigLoader _remoteConfigLoader;
    /// <summary>
    /// Built on first use from several other lazy services (httpClient, homeThread,
    /// defaultSerializationAggregator, log). It also reads buildConfiguration, because the settings
    /// address is formatted with buildConfiguration.pandaServer.
    /// </summary>
    public static ServicesConfigLoader remoteConfigLoader
    {
        get
        {
            if (_remoteConfigLoader == null)
            {
                var url = string.Format("http://{0}/s/evilconfig/settings.json", buildConfiguration.pandaServer);

                _remoteConfigLoader = new ServicesConfigLoader(httpClient, url, homeThread, defaultSerializationAggregator, log);
            }

            return _remoteConfigLoader;
        }
    }
	
    private static IScheduler scheduler_;
    public static IScheduler scheduler
    {
        get
        {
            if (scheduler_ == null)
            {
                // The scheduler takes the shared platformStuff, which is created first if needed.
                scheduler_ = new GameScheduler(platformStuff);
            }
            return scheduler_;
        }
    }

    private static IPandaSerializationAggregator _defaultSerializationAggregator;
    public static IPandaSerializationAggregator defaultSerializationAggregator
    {
        get
        {
            if (_defaultSerializationAggregator == null)
            {
                var factory = new DefaultPandaSerializationAggregatorFactory();

                _defaultSerializationAggregator = factory.create();
            }

            return _defaultSerializationAggregator;
        }
    }

    private static GameGenerator.GameGeneratorParameters gameGeneratorParameters_;
    public static GameGenerator.GameGeneratorParameters gameGeneratorParameters
    {
        get
        {
            // Uses its own new serialization aggregator and the "Settings/GameGenerator" resource
            // storage, not the shared defaultSerializationAggregator.
            if (gameGeneratorParameters_ == null)
            {
                var textStorage = new ResourceTextStorage("Settings/GameGenerator"); 
                var aggregatorFactory = new DefaultPandaSerializationAggregatorFactory();
                var aggregator = aggregatorFactory.create();
                gameGeneratorParameters_ = new GameGenerator.GameGeneratorParameters(textStorage, aggregator);
            }

            return gameGeneratorParameters_;
        }
    }

    private static IPlatformStuff platformStuff_;
    public static IPlatformStuff platformStuff
    {
        get
        {
            if (platformStuff_ == null)
            {
                platformStuff_ = new PlatformStuff();
            }

            return platformStuff_;
        }
    }

    private static IGameService gameService_;
    public static IGameService gameService
    {
        get
        {
            if (gameService_ == null)
            {
                gameService_ = GameServiceFactory.create();
            }

            return gameService_;
        }
    }

    private static BuildConfiguration buildConfiguration_;
    public static BuildConfiguration buildConfiguration
    {
        get
        {
            // Reads the configuration resource named by buildConfigurationFileName, and falls back
            // to the manager's defaultConfiguration when that read returns null, so callers always
            // get a configuration.
            if (buildConfiguration_ == null)
            {
                var mgr = new BuildConfigurationManager();

                buildConfiguration_ = mgr.readFromResources(buildConfigurationFileName);

                if (buildConfiguration_ == null)
                {
                    buildConfiguration_ = mgr.defaultConfiguration;
                }
            }

            return buildConfiguration_;
        }
    }

    private static AsyncTaskQueue taskQueue_;
    public static AsyncTaskQueue taskQueue
    {
        get
        {
            if (taskQueue_ == null)
            {
                taskQueue_ = new AsyncTaskQueue();
            }

            return taskQueue_;
        }
    }

    private static Store store_;
    public static Store store
    {
        get
        {
            if (store_ == null)
            {
                var storeFactory = new StoreFactory();

                store_ = storeFactory.create();
            }

            return store_;
        }
    }
    
    private static ITextStorage writableTextStorage_;
    public static ITextStorage writableTextStorage
    {
        get
        {
            if (writableTextStorage_ == null)
            {
                // Persistent data goes in a "Data" folder under Application.persistentDataPath.
                var path = Path.Combine(Application.persistentDataPath, "Data");
            
                writableTextStorage_ = new WritableTextStorage(path);
            }

            return writableTextStorage_;
        }
    }

    private static IHomeThreadHelper homeThread_;
    public static IHomeThreadHelper homeThread
    {
        get
        {
            if (homeThread_ == null)
            {
                homeThread_ = new HomeThreadHelperAdaptor();
            }

            return homeThread_;
        }
    }

    private static LeaderboardAggregator leaderboard_;

    public static LeaderboardAggregator leaderboard
    {
        get
        {
            if (leaderboard_ == null)
            {
                leaderboard_ = new LeaderboardAggregator(log, homeThread);
            }

            return leaderboard_;
        }
    }

    private static IGameMode gameMode_;

    /// <summary>
    /// Built once as a FreeToPlaySettings. Each tunable copies the saved value only when its mod
    /// string in buildConfiguration is non-empty; otherwise it uses the neutral NormalGameMode
    /// values (multiplier 1.0 from level 1, skill price multiplier 1.0). Saved settings are loaded
    /// either way.
    /// </summary>
    public static IGameMode gameMode
    {
        get
        {
            if (gameMode_ == null)
            {
                var savedSettings = FreeToPlaySettings.load();

                var defaultSettings = new NormalGameMode();

                var freeToPlaySettings = new FreeToPlaySettings();

                if (!string.IsNullOrEmpty(buildConfiguration.healthMod))
                {
                    freeToPlaySettings.enemyHealth = savedSettings.enemyHealth;
                }
                else
                {
                    freeToPlaySettings.enemyHealth = new FreeToPlaySettings.HealthMultiplier();

                    freeToPlaySettings.enemyHealth.applyFromLevel = defaultSettings.applyEnemyHealthMultiplierFromLevel;
                    freeToPlaySettings.enemyHealth.enemyHealthMultiplier = defaultSettings.enemyHealthMultiplier;
                }

                if (!string.IsNullOrEmpty(buildConfiguration.skilltreeMod))
                {
                    freeToPlaySettings.baseSkillPriceMultiplier = savedSettings.baseSkillPriceMultiplier;
                }
                else
                {
                    freeToPlaySettings.baseSkillPriceMultiplier = defaultSettings.skillPriceMultiplier;
                }

                gameMode_ = freeToPlaySettings;
            }

            return gameMode_;
        }
    }
    #endregion

    /// <summary>
    /// The horizontal distance is measured on an ellipse whose z axis is scaled by
    /// perspectiveFactor. Example: radius 2, factor 0.5, offset (1, 0.5) gives 0.5 and 0.5, so 0.25
    /// + 0.25 = 0.5 &lt;= 1 and the point is in range. A radius of 0 makes every term infinite or
    /// NaN, so the method returns false for every point.
    /// </summary>
    public static bool isInRange(Vector3 center, float radius, Vector3 point)
    {
        /// Check the point on an ellipse
        /// the x^2/radius^2 + y^2/radius*k^2 <= 1

        var xInv = (point.x - center.x) / radius;

        var zInv = (point.z - center.z) / (radius * GameSettings.instance.perspectiveFactor);

        if ((xInv * xInv) + (zInv * zInv) <= 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans every HumanBase under UnitsLayer that is within the elliptical range and passes the
    /// optional predicate, then returns the highest-weighted one. The running best starts at weight
    /// 0 with &lt;=, so ties go to the later unit and a zero weight can still win. The result is
    /// null when no unit qualifies or when all weights are negative.
    /// </summary>
    public static HumanBase FindTheBestTarget(Vector3 center, float radius, Func<HumanBase, bool> predicate = null)
    {
        var humans = UnitsLayer.instance.GetComponentsInChildren<HumanBase>();
        HumanBase theBestTarget = null;
        float theBestWeight = 0f;

        foreach (var human in humans)
        {
            if (!isInRange(center, radius, human.transform.position))
            {
                continue;
            }

            var udarnik = human.GetComponent<HumanBase>();
            if (predicate != null)
            {
                if (!predicate(udarnik))
                {
                    continue;
                }
            }


            var constants = AIParameters.instance;

            // Turns the unit's remaining squared-path fraction into progress, so a unit near its
            // destination gets a value close to 1.
            var distance = 1f - udarnik.sqrLengthToDestinationPercent;
            var weight = 0f;

            /// if defend very close
            if (distance > constants.dangerDistance)
            {
                // Beyond dangerDistance the weight is progress alone. Example: progress 0.8 with
                // dangerDistance 0.7 gives weight 0.8, with no random, priority or health terms.
                weight += distance;
            }
            else
            {
                // Within dangerDistance, the weight sums scaled progress, a random term, attack
                // priority and health share, each multiplied by its AIParameters factor, so
                // targets among them vary from call to call.
                weight += distance * constants.distanceMultiplier +
                          UnityEngine.Random.Range(0, constants.randomTarget) +
                          udarnik.attackPriority * constants.attackPriorityMultiplier +
                          udarnik.healthInPercents * constants.healthMultiplier;
            }

            if (theBestWeight <= weight)
            {
                theBestTarget = udarnik;
                theBestWeight = weight;
            }
        }
        return theBestTarget;
    }
	
	/// <summary>
	/// The reward is scaled by the PlayerReward skill value and truncated before the flat bonus is
	/// added. Example: reward 10 and skill 1.25 give (int)12.5 = 12, plus rewardBonus.
	/// </summary>
	public void OnEnemyDied(EnemyBase enemy)
	{
        float skillValue = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.PlayerReward);
        GameSettings.instance.money += (int)(enemy.reward * skillValue) 
                                     + enemy.rewardBonus;
        
		if (Utils.executeRandomAction(30))
			AudioManager.instance.playSound("commonSFX/goldCollect", GameSettings.instance.gameObject, false, true);
		
		// The waves manager is told about the death before checkWinCondition runs, so the win
		// check sees the updated counts.
		WavesManager.instance.addDieEnemy();
		stat_EnemyDie(enemy);
		checkWinCondition();
	}

    /// <summary>
    /// Subtracts the enemy's power from health and records it locally and online.
    /// </summary>
    public void OnEnemyWin(EnemyBase enemy)
    {
        GameSettings.instance.health -= enemy.power;
        stat_EnemyWin(enemy);
        OnlineStat_LoseHP(enemy);

        EasyPlay.instance.heartLost();

        // Health is clamped to 0 before the fail flow. A surviving player goes through the win
        // check instead, because an escaping enemy may have been the last one left.
        if (GameSettings.instance.health <= 0)
        {
            GameSettings.instance.health = 0;
            OnLevelFailed();
        }
        else
        {
            AudioManager.instance.playSound("commonSFX/damageRecieved", GameSettings.instance.gameObject, false, true);
            checkWinCondition();
        }
    }

	/// <summary>
	/// The level is won only when the waves manager has no units still to send and no live enemies
	/// are in UnitsLayer.
	/// </summary>
	public void checkWinCondition()
	{
		if(!WavesManager.instance.hasUnits && UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length == 0)
		{
			OnLevelCompleted();
		}
	}
	
	/// <summary>
	/// Outside "shareware" builds every region counts as unlocked. In shareware builds a region is
	/// open if it was bought, is marked openByDefault, or is in the RegionsOpened statistics list.
	/// </summary>
	public bool RegionIsUnlock(string regionName)
	{
		var region = objectsLibrary.getRegionByName(regionName);
		
		return buildConfiguration.gameType != "shareware" || (
			StatisticsController.instance.sharedData.BuyingRegions.Contains(regionName) || 
			instance.objectsLibrary.getRegionByName(regionName).openByDefault ||
			StatisticsController.instance.containValueInList(StatisticsController.Lists.RegionsOpened, regionName)
		);
	}
	
	/// <summary>
	/// Returns the library regions for which RegionIsUnlock is false, so the result is empty in
	/// non-shareware builds.
	/// </summary>
	public GameObjectsLibrary.RegionMeta[] GetAllUnbuyingRegions()
	{
		var regions = Array.FindAll( objectsLibrary.regions, region => !instance.RegionIsUnlock(region.regionName) );
		return regions;
	}
    
	//// -------------- Game Restart 

	public void RestartLevel(bool withStat = false)
	{
        // Reloads the current scene through LoadLevel, so the fade and the expiry check also apply
        // to restarts. With withStat it sends the restart stat events and flushes the queue first.
        EasyPlay.instance.levelRestarted();

		if (withStat)
		{
			OnlineStat_LevelRestart();
			OnlineStat_SendAllEvents();
		}
		
        LoadLevel(Application.loadedLevelName);
	}

	/// <summary>
	/// Returns to the main menu. With withStat it sends the same restart stat events as
	/// RestartLevel before leaving.
	/// </summary>
	public void QuitLevel(bool withStat = false)
	{
		if (withStat)
		{
			OnlineStat_LevelRestart();
			OnlineStat_SendAllEvents();
		}

		LoadLevel(MainMenuName);
	}
	
	/// <summary>
	/// When the limittime flag is set and the clock has reached a fixed cutoff, it shows
	/// GameHasExpired and returns without any scene change.
	/// </summary>
	public static void LoadLevel(string levelName)
	{
		if ( Flags.instance.checkFlag(Flags.GameFlags.limittime) &&  DateTime.Now >= new DateTime(2013, 9, 5) )
		{
			GameHasExpired.create();
			return;
		}

		// The target scene is stored in sceneToLoad because the actual load goes to the
		// intermediate "SceneLoader" scene.
		sceneToLoad = levelName;
		
		AudioManager.instance.fadeSounds(loadingDelay);
		
		// Fast-forward is dropped back to normal speed before the fade, while slower speeds are
		// kept.
		if (TheGame.gameSpeed > 1.0f)
			TheGame.gameSpeed = 1.0f;

		// LoadLevelWithFade runs once the fade-in completes; it removes itself so later fades do
		// not trigger another load.
		Fader.instance.onComplete += LoadLevelWithFade; 
		Fader.instance.FadeIn(loadingDelay);
	}

	private static void LoadLevelWithFade(object obj)
	{
		Fader.instance.onComplete -= LoadLevelWithFade;

		// Unpausing here restores Time.timeScale to gameSpeed, so the next scene does not start
		// frozen after a fail or a paused menu.
		pause = false;
        
        Application.LoadLevel("SceneLoader");
	}

	public void OnLevelCompleted()
	{
		// Returns early when the level is already marked complete, so several enemy callbacks in
		// the same frame, or a prior failure, cannot run the win flow twice.
		if (levelComplete)
			return;
		
		GameSettings.instance.ChangeBoost(1.0f);
		
		levelComplete = true;
		// This stars value comes from remaining health and feeds only stat_WinLevel. The
		// previously stored stars are read before stat_WinLevel records the new result, so
		// getOverallAward compares against the old best.
		int starsCount = Awards.instance.getStarsByHealth(GameSettings.instance.health);
		var lastStarCount = StatisticsController.instance.levelStars(Application.loadedLevelName, GameSettings.modeSettings.modeId) ?? 0;

        stat_WinLevel(starsCount);

        // The star count is then rebuilt from the award keys: each key containing "Stars" adds
        // one, and this is the value stored in lastMissionStarsCount and reported online.
        starsCount = 0;
        int soulCount = 0;
        Dictionary<string, int[]> awards = Awards.instance.getOverallAward(Awards.AwardMode.Win, GameSettings.modeSettings, lastStarCount, out soulCount);
		
        foreach (var award in awards)
		{
            if (award.Key.Contains("Stars"))
            {
                starsCount++;
            }
		}
        
        TheGame.lastMissionStarsCount = starsCount;
		
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGain, soulCount);
        StatisticsController.instance.Souls += soulCount;
        
        OnlineStat_LevelWin(soulCount, starsCount);
		OnlineStat_SendAllEvents();
        
		if ( GameSettings.modeSettings.modeType == "Hardcore" )
			EasyPlay.instance.hardcoreWin();
		else
			EasyPlay.instance.levelFinished(starsCount);
		
        // Progress is saved before the award dialog opens. The stars passed to the dialog are read
        // after saving, using the levelStars overload without a mode id.
        StatisticsController.instance.saveStorage();

		var starsCountBeforeMission = StatisticsController.instance.levelStars(Application.loadedLevelName) ?? 0;
        Awards.instance.openDialog(awards, Awards.AwardMode.Win, GameSettings.modeSettings, starsCountBeforeMission);
    }

	/// <summary>
	/// Marks the level complete so a later win check is ignored, grants the failure souls, records
	/// statistics and queues and flushes the fail events. It then resets speed to 1 and pauses,
	/// which freezes time and, in the in-game GUI, turns input off.
	/// </summary>
	public void OnLevelFailed()
	{
		levelComplete = true;
		TheGame.lastMissionStarsCount = 0;

		int soulCount = 0;
		var lastStarCount = StatisticsController.instance.levelStars( Application.loadedLevelName, GameSettings.modeSettings.modeId ) ?? 0;
		var awards = Awards.instance.getOverallAward( Awards.AwardMode.Fail, GameSettings.modeSettings, lastStarCount, out soulCount );
        Awards.instance.openDialog(awards, Awards.AwardMode.Fail, GameSettings.modeSettings, 0);

		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGain, soulCount);
		StatisticsController.instance.Souls += soulCount;
		
		stat_LossLevel();
		
		OnlineStat_LevelFail(soulCount);
        OnlineStat_SendAllEvents();

		if ( GameSettings.modeSettings.modeType == "Hardcore" )
			EasyPlay.instance.hardcoreFail();
		else
			EasyPlay.instance.levelFinished(-1);
		
		StatisticsController.instance.saveStorage();

		gameSpeed = 1.0f;
		pause = true;
	}
	
	/// <summary>
	/// Runs an iTween timer from 0 to delay over delay seconds with ignoretimescale set, so it
	/// still finishes while the game is paused at time scale 0. On completion iTween calls
	/// actionOnComplete by name on the given object, with "waitFun" as the update callback.
	/// </summary>
	public void itweenWait(GameObject gameObject, float delay, string actionOnComplete)
	{
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, 
                                                "to", delay, 
                                                "time", delay, 
                                                "onupdate", "waitFun", 
                                                "easetype", iTween.EaseType.linear, 
                                                "ignoretimescale", true,
                                                "oncomplete", actionOnComplete));
	}
	
	void waitFun()
	{
	}

    public static bool isCracked()
    {
        bool isCracked = false;

        return isCracked;
    }

	#region Stat
	
	/// <summary>
	/// Adds the enemy's power to the LiveSpend counter.
	/// </summary>
	protected virtual void stat_EnemyWin(EnemyBase enemy)
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LiveSpend, enemy.power);
	}

	/// <summary>
	/// Records the kill under the collider's name, adds the base reward (without the skill
	/// multiplier or bonus) to both gold counters, and bumps the flying, Paladin or Berserker
	/// counters by exact name match.
	/// </summary>
	protected virtual void stat_EnemyDie(EnemyBase enemy)
	{
		StatisticsController.instance.addMonsterKill(enemy.collider.name);
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGain, enemy.reward);
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldGainFromMonster, enemy.reward);

		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.EnemyDie, 1);


        if (enemy.isFlying)
        {
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.EnemyDieFlying, 1);
        }

        if (enemy.name == "Paladin")
        {
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.EnemyDiePaladin, 1);
        }

        if (enemy.name == "Berserker")
        {
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.EnemyDieBerserker, 1);
        }
	}
	
	/// <summary>
	/// Records the win, any no-tower and no-ability achievements, per-level first-clear
	/// achievements, mode achievements and the new star count. It ends with the all-modes star
	/// counters and a social post for each built tower.
	/// </summary>
	protected virtual void stat_WinLevel(int starsCount)
	{
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.Wins, 1);
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LiveSave, GameSettings.instance.health);

        if (!GameSettings.instance.towerIsBuilded)
            Achievements.instance.completeAchieve("WinWithoutTowers");
        
        if (!GameSettings.instance.abilityIsCast)
            Achievements.instance.completeAchieve("WinWithoutAbilities");
            

        var lastStarCount = StatisticsController.instance.levelStars(Application.loadedLevelName, GameSettings.modeSettings.modeId) ?? 0;
        var newStarsCount = starsCount;


        // Stored stars of 0 for this mode mean a first clear, so the training counters and region
        // achievements below are awarded only once per mode.
        if (lastStarCount == 0)
        {
            switch (Application.loadedLevelName)
            {
                case "Level_1_2":      //training
                    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LevelTraining, 1);
                    break;
                case "Level_1_3":      //training2
                    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LevelTraining2, 1);
				    break;
			    case "Level_1_4":
				    Achievements.instance.completeAchieve("HighlandsComplete");
				    break;
                case "Level_2_3":
                    Achievements.instance.completeAchieve("DesertComplete");
                    break;
                case "Level_3_3":
				    Achievements.instance.completeAchieve("FrostlandComplete");
				    break;
            }
			
			Achievements.instance.completeAchieve(Application.loadedLevelName);
        }

        if (Application.loadedLevelName == "Level_2_2")
        {
            var landmark = UnityEngine.Object.FindObjectOfType(typeof(Landmark_Desert_2_2)) as Landmark_Desert_2_2;
            // The 2_2 check reads an instance field of the landmark found in the scene, while the
            // 5_3 check below reads a static field and uses the found object only to confirm that
            // one exists.
            if (landmark && !landmark.enemiesIsRelease)
            {
                Achievements.instance.completeAchieve("EnemiesNotRelease");
            }
        }

        if (Application.loadedLevelName == "Level_5_3")
        {
            var landmark = UnityEngine.Object.FindObjectOfType(typeof(Landmark_Jungle_5_3)) as Landmark_Jungle_5_3;
            if (landmark && !Landmark_Jungle_5_3.enemiesIsRelease)
            {
                Achievements.instance.completeAchieve("DoubleEnemiesNotRelease");
            }
        }

        if (GameSettings.modeSettings.modeType == "Hardcore")
        {
            Achievements.instance.completeAchieve(Application.loadedLevelName + "_Hard");
            StatisticsController.instance.addToList(StatisticsController.Lists.HardcoreMaps, Application.loadedLevelName);
        }
		else if ( GameSettings.modeSettings.modeId == TheGame.gameModeSettings.Length - 2  )
			Achievements.instance.completeAchieve( Application.loadedLevelName + "_Hell" );

        // The new stars are stored before the loop below, so this mode's own count already
        // includes them when every mode is checked.
        StatisticsController.instance.addCompletedLevel(Application.loadedLevelName, newStarsCount, GameSettings.modeSettings.modeId);

        var newAwardStar = true;

        // Each newly earned star level is checked against modes 0 to Length - 2. Example: stored 1
        // and new 3 test stars 2 and 3, and each one every mode has reached adds one to its
        // AllComplete counter.
        for (var star = lastStarCount + 1; star <= newStarsCount; star++)
        {
            newAwardStar = true;
            for (int i = 0; i < gameModeSettings.Length - 1; i++)
            {
                if ((StatisticsController.instance.levelStars(Application.loadedLevelName, i) ?? 0) < star)
                {
                    newAwardStar = false;
                    break;
                }
            }
			
            if (newAwardStar)
            {
				var counterName = string.Format("AllComplete{0}Star", star);
                // The counter is found by name, so a Counters member named AllComplete{n}Star must
                // exist for every star value that can be reached, or Enum.Parse throws.
                StatisticsController.Counters counter = (StatisticsController.Counters)Enum.Parse(typeof(StatisticsController.Counters), counterName);
                StatisticsController.instance.addOtherCounter(counter, 1);
            }
        }

        FacebookWinPost();
    }

    /// <summary>
    /// Posts a completion action for every real built tower, skipping placeholders and towers with
    /// disabled colliders.
    /// </summary>
    void FacebookWinPost()
    {
        var towers = UnityEngine.Object.FindObjectsOfType<BuildOrder>();
        towers = Array.FindAll(towers, tower => !tower.isPlaceholder && tower.collider.enabled);
        var towerName = string.Empty;
        for (int i = 0; i < towers.Length; i++)
        {
            // The last four characters of the object name are dropped to get the tower name, which
            // also builds the "towers/<name>.jpg" image path. Names shorter than four characters
            // would make Substring throw.
            towerName = towers[i].name.Substring(0, towers[i].name.Length - 4);
            VALRORIOSocial.FacebookPostAction(VALRORIOSocial.OGActions.Complete_Mission, VALRORIOSocial.OGTypes.Tower, towerName, "towers/" + towerName + ".jpg");
        }
    }

	protected virtual void stat_LossLevel()
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.Loss, 1);
	}
	
	// online stat
	protected virtual void OnlineStat_LevelWin(int souls, int stars)
	{
		// Only queues the events; OnLevelCompleted flushes them afterwards through
		// OnlineStat_SendAllEvents. For Landmark and Rewind, getAbilityLandmarkRewindCount returns
		// an int array whose two entries fill separate fields, and for the other abilities it
		// returns a single int.
		Stat.instance.sendEventWithDelay(new StatEvent("level.win", GameSettings.instance.levelIndex, GameSettings.instance.health, StatEvent.groupSouls(souls), StatisticsController.instance.getCounterValue(Application.loadedLevelName + "_" + GameSettings.modeSettings.modeType), stars));

		Stat.instance.sendEventWithDelay(new StatEvent("level.win.lightning", GameSettings.instance.levelIndex, null, null, null, null, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Lightning")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.win.teleport", GameSettings.instance.levelIndex, null, null, null, null, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Teleport")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.win.hellboy", GameSettings.instance.levelIndex, null, null, null, null, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Hellboy")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.win.landmark", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[0], null, null, null, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[1]));
		Stat.instance.sendEventWithDelay(new StatEvent("level.win.rewind", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[0], null, null, null, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[1]));
	}
	
	protected virtual void OnlineStat_LevelFail(int souls)
	{
		// Reports the bucketed gold and souls and the wave being shown when the level was lost.
		Stat.instance.sendEventWithDelay(new StatEvent("level.fail", GameSettings.instance.levelIndex, StatEvent.groupGold(GameSettings.instance.money), StatEvent.groupSouls(souls), StatisticsController.instance.getCounterValue(Application.loadedLevelName + "_" + GameSettings.modeSettings.modeType), WavesManager.instance.waveToShow));

		Stat.instance.sendEventWithDelay(new StatEvent("level.fail.lightning", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Lightning")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.fail.teleport", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Teleport")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.fail.hellboy", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Hellboy")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.fail.landmark", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[0], null, null, WavesManager.instance.waveToShow, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[1]));
		Stat.instance.sendEventWithDelay(new StatEvent("level.fail.rewind", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[0], null, null, WavesManager.instance.waveToShow, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[1]));
	}
	
	protected virtual void OnlineStat_LevelRestart()
	{
		// Restart events carry current health and the shown wave in place of the souls bucket.
		Stat.instance.sendEventWithDelay(new StatEvent("level.restart", GameSettings.instance.levelIndex, GameSettings.instance.health, null, StatisticsController.instance.getCounterValue(Application.loadedLevelName + "_" + GameSettings.modeSettings.modeType), WavesManager.instance.waveToShow));

		Stat.instance.sendEventWithDelay(new StatEvent("level.restart.lightning", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Lightning")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.restart.teleport", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Teleport")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.restart.hellboy", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, (int)StatisticsController.instance.getAbilityLandmarkRewindCount("Hellboy")));
		Stat.instance.sendEventWithDelay(new StatEvent("level.restart.landmark", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[0], null, null, WavesManager.instance.waveToShow, (StatisticsController.instance.getAbilityLandmarkRewindCount("Landmark") as int[])[1]));
		Stat.instance.sendEventWithDelay(new StatEvent("level.restart.rewind", GameSettings.instance.levelIndex, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[0], null, null, WavesManager.instance.waveToShow, (StatisticsController.instance.getAbilityLandmarkRewindCount("Rewind") as int[])[1]));
	}

	/// <summary>
	/// Queues every bulked start-wave event collected by WavesManager, then sends everything
	/// queued, including events queued earlier by LoseHP.
	/// </summary>
	private void OnlineStat_SendAllEvents()
	{
        foreach (KeyValuePair<int, StatEvent> t in WavesManager.instance.bulkedStartWave)
		{
		    Stat.instance.sendEventWithDelay(t.Value);
		}
		
		Stat.instance.sendDelayedEvents();
	}

	protected virtual void OnlineStat_LoseHP(EnemyBase enemy)
	{
		// Queued only, it stays pending until the next OnlineStat_SendAllEvents.
		Stat.instance.sendEventWithDelay(new StatEvent("lose.hp", GameSettings.instance.levelIndex, null, null, null, WavesManager.instance.waveToShow, enemy.power));
	}
	
	#endregion

    /// <summary>
    /// Neutral game mode values that gameMode uses as defaults when a build has no health or skill
    /// tree mod.
    /// </summary>
    class NormalGameMode : IGameMode
    {
        public float enemyHealthMultiplier
        {
            get { return 1.0f; }
        }

        public int applyEnemyHealthMultiplierFromLevel
        {
            get { return 1; }
        }

        public float skillPriceMultiplier
        {
            get { return 1.0f; }
        }
    }
}
