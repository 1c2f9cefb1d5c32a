/*
 * Runs one level of the game as a Unity component. Start picks one active copy from the scene by
 * mode type. It then sets starting health and money from skill-tree values, narrows the tower list
 * in non-default modes, records level-start statistics and region posts, and fades the GUI in.
 * Update turns left mouse presses into tap events. The money and health setters raise change
 * events, and ChangeBoost tweens the game speed. The static modeSettings decides which scene
 * object instance resolves to, so it must be set before instance is first read.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

public class GameSettings : MonoBehaviour {
	
	public float baseHeight;
	public LayerMask roadLayer;
	
	public int maxHealth;
	public int moneyAtTheBeginnig;
 
	public GameObject debugObject;
		
	public bool towerIsBuilded { get; set; }
	public bool abilityIsCast { get; set; }
	
	// The mode ids 0 to 4 (GameHelper); the last is the Hardcore mode.
	public enum Modes { Normal, Veteran, Hard, Insane, Impossible };
	
	/// <summary>
	/// The first read creates a default GameModeSettings. Replacing it later does not change an
	/// instance already cached in instance_.
	/// </summary>
	public static GameModeSettings modeSettings
	{
		get
		{
			if(modeSettings_ == null)
			{
				modeSettings_ = new GameModeSettings();
			}
			return modeSettings_;
		}
		set
		{
			modeSettings_ = value;
		}
	}
	private static GameModeSettings modeSettings_;	
	
	protected static GameSettings instance_;	
	public static GameSettings instance
	{
		get
		{
			if( instance_ == null )
			{
				// Softcore looks for "Settings"; every other mode type looks for
				// "Settings_Hardcore". If neither exists, null is returned and the lookup repeats
				// on the next access.
				GameObject _gameSettings = GameObject.Find( "Settings" + ( modeSettings.modeType == "Softcore" ? string.Empty : "_Hardcore" ) );
				if( _gameSettings != null )
				{
					instance_ = _gameSettings.GetComponent<GameSettings>();
				}
			}
			return instance_;
		}
	}
	
	public BuildOrder[] availableTowers;
	public int levelIndex { get; private set; }
	
	public GameObject tips;
	public int bossPower = 3;	
	public float depthCorrectionStep = 0.001f;
	
	public float targetingInterval = 1f;
	
	public int waypointRadius = 3;
	public int alliedWaypointRadius = 10;
	
	public bool showDebugInformation = true;
	
	public float perspectiveFactor=0.7f;
	
	public bool enableBlood = true;
	
	public bool UseSkilltree = true;
	
	void Start()
	{
		// A copy whose name differs from the resolved instance disables itself, so only one object
		// runs the setup below.
		if(instance.name != name)
		{
			gameObject.SetActive(false);
			return;
		}
		
		Fader.instance.FadeIn(0f, 1f, iTween.EaseType.linear, false);
		
		// Example: maxHealth 20 with a skill value of 3 gives 23 in Softcore; other modes get 20.
		// Start gold is a multiplier: 100 × 1.5 gives 150, truncated by the cast.
		health = maxHealth + ( modeSettings.modeType == "Softcore" ? (int)SkillTreeController.instance.getSkillValue( TDSkillTree.Skill.PlayerAdditionalHealth ) : 0 );
		money = (int)( moneyAtTheBeginnig * SkillTreeController.instance.getSkillValue( TDSkillTree.Skill.PlayerStartgold ) );
		achievementsSoulsOnThisLevel = new int[2] {0,0};
		
		Tips.instance.Create();
	
		// The saved list replaces the inspector towers only here. saveNewTowers then adds whatever
		// list results.
		if ( modeSettings.modeId > 0 || modeSettings.modeType == "Hardcore" ) 
		{
			changeTowersList();	
		}
		
		saveNewTowers();
		
		TimeTracking.instance.createTimer();
		
		//skilltree dialog 
		if(UseSkilltree)
			GUI_SKTDialog.instance.CreateDialog();
		
		StatisticsController.instance.resetAbilityLandmarkRewindCount();
		
		// This must come before stat_NewLevel and OnlineStat_LevelStart, which read levelIndex
		// through instance.
		levelIndex = getCurrentLevelIndex();
		
		TheGame.instance.levelComplete = false;
		
		debugAvailable = Flags.instance.checkFlag( Flags.GameFlags.debugmenu );

		stat_NewLevel();
		OnlineStat_LevelStart();

		// stat_NewLevel has just incremented this counter, so a value of 1 means the first start
		// of this scene in this mode.
		if ( StatisticsController.instance.getCounterValue( string.Format( "{0}_{1}", Application.loadedLevelName, modeSettings.modeType ) ) == 1 )
		{
			OnlineStat_NewLevelStart();

			switch( Application.loadedLevelName )
			{
			case "Level_1_2": // Region 1
				VALRORIOSocial.FacebookPostAction( VALRORIOSocial.OGActions.Start_Defending, VALRORIOSocial.OGTypes.Region, "region1", "region1.jpg" ); 
				break;
			case "Level_2_1": // Region 2
				VALRORIOSocial.FacebookPostAction( VALRORIOSocial.OGActions.Start_Defending, VALRORIOSocial.OGTypes.Region, "region2", "region2.jpg" ); 
				break;
			case "Level_3_1": // Region 3
				VALRORIOSocial.FacebookPostAction( VALRORIOSocial.OGActions.Start_Defending, VALRORIOSocial.OGTypes.Region, "region3", "region3.jpg" ); 
				break;
			case "Level_4_1": // Region 4
				VALRORIOSocial.FacebookPostAction( VALRORIOSocial.OGActions.Start_Defending, VALRORIOSocial.OGTypes.Region, "region4", "region4.jpg" ); 
				break;
			case "Level_5_1": // Region 5
				VALRORIOSocial.FacebookPostAction( VALRORIOSocial.OGActions.Start_Defending, VALRORIOSocial.OGTypes.Region, "region5", "region5.jpg" ); 
				break;
			}
		}
		
		TheGame.instance.objectsLibrary.Create();
		GUI_InGame.hideGui(true, false, true);
		// The GUI was hidden on the previous line; the coroutine shows it again after one second.
		StartCoroutine(showGUIWithDelay());
		Fader.instance.FadeOut(1f);
		ProfileWatcher.addProfileWatcher();
	}
	
	IEnumerator showGUIWithDelay()
	{
		yield return new WaitForSeconds(1f);
		GUI_InGame.showGui(true, false);
	}
	
	bool mouseDown_;
	
	public event Action<Vector3> onTap;
	public event Action<Vector3> onRoadTap;
	
	void Update()
	{
		// The mouseDown_ latch turns one press into one tap until the button is released. Both
		// events get the ray origin, not the hit point.
		if(Input.GetMouseButtonDown(0) && !mouseDown_)
		{		
			mouseDown_ = true;
			
			Ray _ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			// The road layer is read from the resolved instance, not from this copy's field.
			// onRoadTap fires before onTap, and onTap fires on every press.
			if ( Physics.Raycast( _ray, out hit, 1000f, instance.roadLayer ) )
			{
				if( onRoadTap != null )
				{
					onRoadTap( _ray.origin );
				}
			}
			
			if( onTap != null )
			{
				onTap( _ray.origin );
			}
		}
		else if(Input.GetMouseButtonUp(0) && mouseDown_)
		{
			mouseDown_ = false;
		}
	}
	
	public void saveNewTowers()
	{
		foreach(BuildOrder _tower in availableTowers)
		{
			StatisticsController.instance.addToList( StatisticsController.Lists.Towers, _tower.name );
		}
	}	
	
	private void changeTowersList()
	{
		string[] _curTowers = StatisticsController.instance.getValuesFromList( StatisticsController.Lists.Towers );
		// A name with no library path whose last part equals it gives null, and null entries are
		// left out of the array.
		Array.Clear(availableTowers,0,availableTowers.Length);
		Array.Resize(ref availableTowers,_curTowers.Length);
		// A library path matches a saved name by its text after the last '/' or by its file name
		// without extension. For example, "Towers/Archer.prefab" matches "Archer" through the
		// second test. The result can be shorter than the saved list.
		availableTowers = Array.ConvertAll( _curTowers, ( string input ) => 
			{ string _path = Array.Find<string>( TheGame.instance.objectsLibrary.towers, ( string obj ) => { return obj.Substring( obj.LastIndexOf( '/' ) + 1 ) == input || System.IO.Path.GetFileNameWithoutExtension( obj ) == input; } );
			  return _path == null ? null : TheGame.instance.objectsLibrary.getObjectByPath<BuildOrder>( _path ); } ).Where( t => t != null ).ToArray();
	}
	
	/// <summary>
	/// Towers are matched by name, so a different object with the same name counts as available.
	/// </summary>
	public bool towerIsAvailable(BuildOrder tower)
	{
		foreach(BuildOrder _tower in availableTowers)
		{
			if(_tower.name==tower.name)
				return true;
		}
		
		return false;
	}
	
	bool debugShown;
	GameObject debugInfo;
	
	/// <summary>
	/// This does nothing when debugAvailable is false. Start overwrites that field from the
	/// debugmenu flag, replacing its initializer.
	/// </summary>
	public void changeShownDebugInfo()
	{
		if(debugAvailable)
		{
			if(debugShown)
			{
				Destroy(debugInfo);
			}
			else
			{
				debugInfo = Instantiate(debugObject) as GameObject;
			}
		
			debugShown = !debugShown;
		}
	}
	
	public bool debugAvailable = true;
	
	public int getCurrentLevelIndex()
	{
		// Gives the 1-based position of the scene in the level list; an unlisted scene gives 0.
		// Hardcore adds 20, so the third level gives 23.
		int _currentLevelIndex = Array.IndexOf( Array.ConvertAll( TheGame.instance.objectsLibrary.levels, ( GameObjectsLibrary.LevelMeta input ) => { return input.levelName; } ), Application.loadedLevelName ) + 1;
		if ( modeSettings.modeType == "Hardcore" )
		{
			_currentLevelIndex += 20;
		}	
		return _currentLevelIndex;
	}
	
	void OnApplicationPause( bool pause )
	{
		// Auto-pause happens only when the game is not already paused and the level is not
		// complete.
		if ( pause && !TheGame.pause && !TheGame.instance.levelComplete )
		{
			GUI_Info.instance.Pause();
		}
	}
	
	float lastGameBoost = 1f;
	
	/// <summary>
	/// The running tween is stopped first so two speed tweens never compete. The 0.5-second tween
	/// ignores time scale and calls ChangeBoostUpdate by name on each step.
	/// </summary>
	public void ChangeBoost( float newGameSpeed )
	{
		iTween.Stop( gameObject );
		lastGameBoost = newGameSpeed;
		iTween.ValueTo( gameObject, iTween.Hash( "from", TheGame.gameSpeed, "to", lastGameBoost, "time", 0.5f, "onupdate", "ChangeBoostUpdate", "ignoretimescale", true ) );
	}
	
	void ChangeBoostUpdate( float newValue )
	{
		TheGame.gameSpeed = newValue;
		
		// When a pause arrives mid-tween, the speed jumps straight to the target and the tween
		// stops.
		if( TheGame.pause )
		{
			TheGame.gameSpeed = lastGameBoost;
			TheGame.pause = true;
			iTween.Stop( gameObject );
		}
	}

	public int[] achievementsSoulsOnThisLevel 
	{
		get;
		set;
	}
	
	#region Events

	public event Action<int, int> onMoneyChanged;
	public event Action<int> onHealthChanged;
	
	protected virtual void stat_NewLevel()
	{
		// The key is "<scene>_<modeType>", for example "Level_1_2_Softcore".
		StatisticsController.instance.addOtherCounter( string.Format( "{0}_{1}", Application.loadedLevelName, modeSettings.modeType ), 1 );
	}

	protected virtual void OnlineStat_LevelStart()
	{
		Stat.instance.sendEvent( new StatEvent( "level.start", instance.levelIndex, EasyPlay.instance.mode.ToString(), modeSettings.modeType, StatisticsController.instance.getCounterValue( string.Format( "{0}_{1}", Application.loadedLevelName, modeSettings.modeType ) ), modeSettings.modeId ) );
		Flurry.FlurrySendEvent( Flurry.FlurryEvents.LevelStart, new string[] {"Level", instance.levelIndex.ToString() });
	}

	protected virtual void OnlineStat_NewLevelStart()
	{
		StatEvent statEvent = new StatEvent( "level.start.uniq", instance.levelIndex, string.Empty, modeSettings.modeType, string.Empty, modeSettings.modeId );
		statEvent.sendAsynth = false;
		Stat.instance.sendEvent( statEvent );

		// A region event is sent when levelIndex − 1 is a positive multiple of 3. Example: index 4
		// gives 3 and index 22 gives 21; index 1 gives 0 and is skipped.
		if ( instance.levelIndex - 1 > 0 && ( instance.levelIndex - 1 ) % 3 == 0 )
		{
			GameObjectsLibrary.LevelMeta _currentLevel = TheGame.instance.objectsLibrary.getLevelByName( Application.loadedLevelName );
			GameObjectsLibrary.RegionMeta _currentRegion = TheGame.instance.objectsLibrary.getRegionByName( _currentLevel.regionName );	
			
			if ( _currentRegion != null )
			{
				string eventType;
				// Regions in BuyingRegions report as bought; all others report as opened by stars.
				if( StatisticsController.instance.sharedData.BuyingRegions.Contains( _currentRegion.regionName ) )
				{
					eventType = "region.open.buy";
				}
				else
				{
					eventType = "region.open.stars";
				}
				
				StatEvent statEventRegion = new StatEvent( eventType, 0, _currentRegion.regionName, string.Empty, string.Empty, string.Empty );
				statEventRegion.sendAsynth = false;
				Stat.instance.sendEvent( statEventRegion );
			}
		}
	}

	private int money_;
	public int money
	{
		set
		{
			// The delta is taken from the old value before storing. For example, 100 → 80 sends
			// (−20, 80). The first assignment in Start sees 0, so its delta equals the starting
			// money.
			int _delta = value - money_;
			money_ = value;
			
			if( onMoneyChanged != null )
			{
				onMoneyChanged( _delta, money_ );
			}
		}
		get
		{
			return money_;
		}
	}
	
	private int health_;
	public int health
	{
		get
		{
			return health_;
		}
		set
		{
			// No clamping is applied, and the event fires on every assignment, even when the value
			// is unchanged.
			health_ = value;
			
			if ( onHealthChanged != null )
			{
				onHealthChanged( health_ );
			}
		}
	}
	#endregion
}
