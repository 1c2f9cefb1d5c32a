/*
 * Lets a landmark spawn one allied unit held in hero, move a cover when that unit appears or dies,
 * and offer a rally-point button in the build menu. Update watches hero and, when no cover tween
 * is running, runs the spawn or destroy effects. These set mobIsSpawned and start a timed cover
 * move guarded by isAnimate. The landmark counts as Ready only with no hero and no cover
 * animation. Wave snapshots record the hero's position, health and the spawn point, and a rewind
 * replaces the current hero with one built from that record. A coroutine adds one to a statistics
 * counter for each second a hero exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Landmark_Volcano_4_2 :
	Landmark, BuildMenuExtender
{
	#region Fields
	const string spawnAnimation = "Open";
	const string spawnSound = "Open";

	const string destroyAnimation = "Close";
	const string destroySound = "Close";

	const float animateTime = 2.0f;

	const string RallyPointerObjectPath = "GUI/BuildMenu/RallyPointer";

	public HumanBase mobToSpawn;
	public Transform spawnPoint;
	public Vector3 coverShift;
	public Vector3 coverRotate;

	public float range = 120.0f;

	protected bool isMovingRallyPoint_;

	Vector3 defaultCoverPosition;
	Vector3 defaultCoverRotation;

	HumanBase hero;
	GUI_BuildMenu buildMenu_;
	/// <summary>
	/// Created in getExtraButtons and removed through menuClose or endMovingRallyPoint.
	/// </summary>
	RallyPointer RallyPoint;

	/// <summary>
	/// True while a cover tween runs; it holds back spawn and destroy effects and keeps state at
	/// Casting.
	/// </summary>
	bool isAnimate;
	Transform cover_;

	Transform cover
	{
		get
		{
			if ( cover_ == null )
			{
				cover_ = Utils.bindObject<Transform> ( "Cover", transform );
			}

			return cover_;
		}
	}
	#endregion Fields

	#region Properties
	public bool mobIsSpawned
	{
		get;
		private set;
	}

	public override bool isContinuous
	{
		get
		{
			return true;
		}
	}

	public override string landmarkName 
	{	
		get 
		{ 
			return "Landmark_Volcano_4_2"; 
		}
	}


	public override State state 
	{
		get 
		{ 
			State r = State.Casting; 
			
			if(hero == null && !isAnimate)
			{
				r = State.Ready;
			}
			
			return r; 
		}
		set
		{
			base.state = value;
		}
	}
	#endregion Properties

	#region Methods
	#region UnityMethods
	protected override void Start()
	{
		base.Start ();

		buildMenu_ = GUI_BuildMenu.instance;
		buildMenu_.onClose += menuClose;

		mobIsSpawned = false;

		// The cover's resting pose is captured once: spawning offsets from it, and destruction
		// returns to it.
		defaultCoverPosition = cover.position;
		defaultCoverRotation = cover.rotation.eulerAngles;

		StartCoroutine( PaladinTimeCounter() );
	}

	void onMobSpawn ( bool isAnimate = true, bool isSound = true )
	{
		if (isAnimate)
			playAnimation ( spawnAnimation );
		
		if ( isSound )
			AudioManager.instance.playSound ( spawnSound, gameObject, false, false, transform.position );

		// change cover position and rotate
		changeCoverPosition ( defaultCoverPosition + coverShift, defaultCoverRotation + coverRotate, animateTime );

		mobIsSpawned = true;
	}

	void onMobDestroyed ( bool isAnimate = true, bool isSound = true )
	{
		// play death sound and animation
		if ( isAnimate )
			playAnimation ( destroyAnimation );

		if ( isSound )
			AudioManager.instance.playSound ( destroySound, gameObject, false, false, transform.position );

		// change cover position and rotate from origin
		changeCoverPosition ( defaultCoverPosition, defaultCoverRotation, animateTime );

		hero = null;

		mobIsSpawned = false;
	}

	/// <summary>
	/// Places the unit at the given position, else at spawnPoint, else at the origin; the spawn
	/// effects follow from Update rather than here.
	/// </summary>
	public void spawnMob ( Vector3? position=null, int? health=null )
	{
		if ( mobToSpawn != null )
		{
			hero = UnitsLayer.instance.SpawnUnit ( mobToSpawn.gameObject, position ?? ( ( spawnPoint == null ) ? Vector3.zero : spawnPoint.position ), true );

			if( health.HasValue )
				hero.health = health.Value;
		}

	}

	protected override void Update ()
	{
		if (hero != null)
		{
			// Spawn effects wait for any running cover tween, so a spawn during the closing move
			// is picked up on a later frame.
			if (!mobIsSpawned && !isAnimate)
			{
				onMobSpawn ();
			}
		}

		// A dead hero counts as gone; onMobDestroyed then clears hero.
		if (hero == null || (hero != null && hero.State == HumanBase.UnitState.Die))
		{
			if (mobIsSpawned && !isAnimate)
			{
				onMobDestroyed ();
			}
		}

		base.Update ();
	}

	void changeCoverPosition ( Vector3 newPosition, Vector3 newRotation, float time )
	{
		isAnimate = true;
		iTween.MoveTo ( cover.gameObject, newPosition, time );
		iTween.RotateTo ( cover.gameObject, newRotation, time );
		// isAnimate is cleared after the same duration the tweens use.
		StartCoroutine ( stopAnimate ( time ) );
	}

	IEnumerator stopAnimate ( float delay )
	{
		yield return new WaitForSeconds ( delay );
		isAnimate = false;
	}
	#endregion UnityMethods

	#region PaladinTime
	IEnumerator PaladinTimeCounter()
	{
		// Clears the counter once, then adds to it every second while a hero exists.
		StatisticsController.instance.clearOtherCounter( StatisticsController.Counters.PaladinTime );
		
		while(true)
		{
			if( hero != null )
				stat_PaladinTime();
			
			yield return new WaitForSeconds(1);
		}
	}
	#endregion

	#region Snapshots
	class LandmarkData
	{
		public Vector3 position;
		public int health;
		public Vector3 spawnPointPosition;

		public LandmarkData(Vector3 position_, int health_, Vector3 spawnPointPosition_)
		{ 
			position = position_; 
			health = health_;
			spawnPointPosition = spawnPointPosition_;
		}
	}

	protected override void onRewindToSnapshot(int waveIndex, LandmarkSnapshotBase snapshot)
	{
		base.onRewindToSnapshot(waveIndex, snapshot);

		var snapshotData = snapshot.landmarkData as LandmarkData;
		if ( snapshotData != null )
		{
			// The old unit is removed first, so only the respawned one remains.
			if(hero != null)
				UnitsLayer.instance.DestroyUnit(hero);

			spawnMob(snapshotData.position, snapshotData.health);

			// Applied after spawning, so the new unit stands at its saved position rather than the
			// spawn point.
			spawnPoint.position = snapshotData.spawnPointPosition;
		}
		else if(hero != null)
			UnitsLayer.instance.DestroyUnit(hero);
	}

	protected override void onWaveSnapshot(LandmarkSnapshotBase waveSnapshot)
	{
		base.onWaveSnapshot(waveSnapshot);

		// No data is written for a dead or missing hero, so a rewind to that snapshot only removes
		// the unit.
		if(hero != null && hero.State != HumanBase.UnitState.Die)
			waveSnapshot.landmarkData = new LandmarkData(hero.transform.position, hero.health, spawnPoint.position);
	}
	#endregion
	#endregion

	#region Rally point

	public bool setRallyPoint(Vector3 position)
	{
		// Raises the target to 5 units above the landmark's height before the road lookup.
		position.y = transform.position.y + 5.0f;

		RoadPassport road = RoadPassport.getRoad(position);
		// Accepted only on a road and within range; otherwise nothing changes and false is
		// returned.
		bool inRoad = road != null && TheGame.isInRange(transform.position, range, position);

		if(!inRoad)
			return false;

		spawnPoint.position = position;
		RallyPoint.ChangePosition(position);
		if(hero != null)
		{
			var unit = hero as AlliedUnit;
			unit.setRallyPoint(position);
		}

		return true;
	}

	public List<GuiBuildMenuButton> getExtraButtons(GUI_BuildMenu menu, Transform parent)
	{
		Vector3 pos = GUI_BuildMenuButton.calculateButtonPosition(36, 20, 0.0f, 360.0f);

		GuiBuildMenuButton rallyButton = PoolsAggregator.instance.rallyPointPool.getGameObject().GetComponent<GuiBuildMenuButton>();

		rallyButton.transform.position = pos;
		rallyButton.transform.parent = parent;
		rallyButton.onClick += onRallyPointButton;

		buildMenu_.createRange(transform.position, range);

		// The pointer appears 160 units above the spawn point, parented to the landmark.
		RallyPoint = ((GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(RallyPointerObjectPath), spawnPoint.position + new Vector3(0.0f, 160.0f, 0.0f), Quaternion.identity)).GetComponent<RallyPointer>();
		RallyPoint.transform.parent = transform;

		List<GuiBuildMenuButton> result = new List<GuiBuildMenuButton>();
		result.Add(rallyButton);

		return result;
	}

	public void resetExtraButtons()
	{
		PoolsAggregator.instance.rallyPointPool.recycleAllGameObject();
	}

	void onRallyPointButton(GuiBuildMenuButton button)
	{
		startMovingRallyPoint();

		// The menu is captured before closing, so menuClose sees it as captured and keeps the
		// pointer while a tap is awaited.
		buildMenu_.CaptureMenu();
		buildMenu_.closeMenu(false);
		buildMenu_.createRange(transform.position, range);
	}

	void startMovingRallyPoint()
	{
		isMovingRallyPoint_ = true;
		GameSettings.instance.onTap += onTap;
	}

	void endMovingRallyPoint()
	{
		isMovingRallyPoint_ = false;
		GameSettings.instance.onTap -= onTap;
		buildMenu_.ReleaseMenu();
		buildMenu_.closeMenu(false);
		RallyPoint.Remove(3);
	}

	/// <summary>
	/// Any tap ends placement, whether or not setRallyPoint accepted the position.
	/// </summary>
	private void onTap(Vector3 position)
	{
		setRallyPoint(position);
		endMovingRallyPoint();
	}

	private void menuClose(bool isCaptured)
	{
		// Closing the menu without a capture removes the pointer at once.
		if (RallyPoint != null && !isCaptured)
		{ 
			RallyPoint.Remove(0);
		}
	}
	#endregion

	#region GameStatistics
	protected virtual void stat_PaladinTime()
	{ StatisticsController.instance.addOtherCounter( StatisticsController.Counters.PaladinTime, 1 ); }
	#endregion

}
