/*
 * Aims shell series at a fixed point on the road instead of at units, and lets the player move
 * that point through an extra build-menu button. Start picks the first point in this order: a
 * point set by setSharedData, then the last point any artillery tower accepted, then the first
 * road spot found around the tower. The button subscribes to GameSettings taps and captures the
 * menu. The next tap goes to onTap, which checks the point and stores it, then unsubscribes and
 * releases the menu. While autoShot is on, Update fires at the point each time the tower is idle
 * and its reload has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ArtilleryTower : MortarTower, BuildMenuExtender, IUnitsCommunication
{
	private const int sidesCount = 8;
	private const string ArtPointKey = "ArtPoint";
	private const string ArtPointerObjectPath = "GUI/BuildMenu/RallyPointer";
	
	private GUI_BuildMenu buildMenu_;
	public bool autoShot = true;
	public bool showRallyPoint = true;
	
	protected bool isMovingRallyPoint_ = false;

	protected LayerMask roadLayer_;
	/// <summary>
	/// Static, so every artillery tower shares it: the last point accepted by setArtPoint becomes
	/// the starting point of towers that start afterwards without a restored point.
	/// </summary>
	protected static Vector3? lastArtPoint_;
	
	private Vector3 artPoint_;
	private RallyPointer artRallyPoint;
	
	/// <summary>
	/// Setting the point also turns the tower toward it through LookAt. setSharedData writes
	/// artPoint_ directly and skips this.
	/// </summary>
	protected Vector3 artPoint
    {
        get
        {
            return artPoint_;
        }

        set
        {
            artPoint_ = value;
            LookAt(artPoint_);
        }
    }
	
	public void initWithTemplate(ArtilleryTower template)
	{
		base.initWithTemplate(template);
		autoShot = template.autoShot;
		showRallyPoint = template.showRallyPoint;
	}

	/// <summary>
	/// Rolls again on each read. With a skill value of 0.3, about 3 reads in 10 return a series of
	/// 2 instead of InSeriesCount.
	/// </summary>
	public override int upgradedInSeriesCount
    {
        get
        {
	        int series = InSeriesCount;
			float seriesChance = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.MortartowerBonusartillery);
			if(UnityEngine.Random.Range(0.0f, 1.0f) <= seriesChance)
				series = 2;
			return series;
        }
    }
	
	// Use this for initialization
	protected void Start()
	{
		base.Start();
		// Holds back the first automatic series until five seconds after start.
		nextFireTime_ = Time.time + 5;
		dontLookForTheNewTarget_ = true;
		
		buildMenu_ = GUI_BuildMenu.instance;
		// Needed so that onCloseMenu can drop the rally pointer when the menu closes on its own.
		buildMenu_.onClose += onCloseMenu;
		roadLayer_ = GameSettings.instance.roadLayer;
		
		// A zero vector means setSharedData restored no point before Start ran.
		if(artPoint == default(Vector3))
		{
			if(lastArtPoint_ != null)
			{
				artPoint = lastArtPoint_.Value;
			}
			else
			{
				artPoint = FindArtPoint();
			}
		}
		else
		{
			// Assigns through the setter so the tower also faces a point that setSharedData
			// restored.
			artPoint = artPoint_;
		}
	}

	/// <summary>
	/// Probes 8 directions 45 degrees apart (0, 45, up to 315), each a fixed 50 units from a center
	/// raised 5 above the tower, and returns the first probe that lies on the road. If none does,
	/// it returns the zero vector.
	/// </summary>
	protected Vector3 FindArtPoint()
	{
		float deltaAngle = 45;
		int r = upgradedRange / 2;
		Vector3 center = transform.position;
		center.y += 5;
		for(int i = 0; i < sidesCount; ++i)
		{
			float angle = deltaAngle * i;
			Quaternion rotate = Quaternion.Euler(0, angle, 0);
			Vector3 hit = rotate * Vector3.forward * 50 + center;
			bool res = false;
			if(NavigationSystem.instance.IsOnTheRoad(hit))
			{
				res = true;
			}

			if(res)
			{
				return hit;
			}
		}
		
		return default(Vector3);
	}
	
	/// <summary>
	/// CaptureMenu is called before closeMenu; onTap and DestroyTower later undo it with
	/// ReleaseMenu.
	/// </summary>
	private void onArtilleryButton(GuiBuildMenuButton button)
	{
		isMovingRallyPoint_ = true;
		GameSettings.instance.onTap += onTap;
		
		buildMenu_.CaptureMenu();
		buildMenu_.closeMenu(false);
		buildMenu_.createRange(gameObject);
	}
	
	public List<GuiBuildMenuButton> getExtraButtons(GUI_BuildMenu menu, Transform parent)
	{
		Vector3 pos = GUI_BuildMenuButton.calculateButtonPosition(36, 20, 0, 360);
		// Buttons come from the pooled rally-point objects; resetExtraButtons hands all of them
		// back to the pool.
		GuiBuildMenuButton rangeButton = PoolsAggregator.instance.rallyPointPool.getGameObject().GetComponent<GuiBuildMenuButton>();
		rangeButton.transform.position = pos;
		rangeButton.transform.parent = parent;
		
		rangeButton.onClick += onArtilleryButton;
		
		// artillery rally point
		if(showRallyPoint)
		{
			// A new pointer is instantiated each time the menu asks for extra buttons. It is
			// placed 160 above the current point and parented to the tower.
			artRallyPoint = (Instantiate(Resources.Load(ArtPointerObjectPath), artPoint_ + new Vector3(0, 160, 0), Quaternion.identity) as GameObject).GetComponent<RallyPointer>();
			artRallyPoint.transform.parent = transform;
		}

		List<GuiBuildMenuButton> buttons = new List<GuiBuildMenuButton>();
		buttons.Add(rangeButton);
		return buttons;
	}
	
	public void resetExtraButtons()
	{
		PoolsAggregator.instance.rallyPointPool.recycleAllGameObject();
	}
	
	public bool setArtPoint(Vector3 position, bool showPointer = true)
	{
		bool result;
		// The height is forced to 5 above the tower before the road check, so the caller's y value
		// has no effect. A point off the road returns false and leaves everything unchanged.
		position.y = transform.position.y + 5;
		result = NavigationSystem.instance.IsOnTheRoad(position);
		if(!result)
		{
			return false;
		}
		
		artPoint = position;
		lastArtPoint_ = artPoint;
		if(showRallyPoint)
			artRallyPoint.ChangePosition(position);
		
		return true;
	}
	
	private void onTap(Vector3 position)
	{
		// Unsubscribing first means each button press takes only one tap. Placement ends even when
		// setArtPoint rejects the tapped point.
		GameSettings.instance.onTap -= onTap;;
		setArtPoint(position, true);
		isMovingRallyPoint_ = false;

		buildMenu_.ReleaseMenu();
		buildMenu_.closeMenu(false);
		if(showRallyPoint)
			artRallyPoint.Remove(3);
	}
	
	// Update is called once per frame
	void Update()
	{
		// With autoShot off, the tower shoots only through landmarkFire.
		if(!autoShot)
			return;
		
		// Fires only while idle once the reload time has passed.
		if(State == TowerState_Idle && Time.time > nextFireTime_)
		{
			targetPosition_ = artPoint;
			fireSeries(upgradedInSeriesCount);
		}
	}
	
	/// <summary>
	/// Only the point is shared, under "ArtPoint"; setSharedData reads the same key and casts the
	/// value back to Vector3.
	/// </summary>
	public override Dictionary<string, object> getSharedData()
	{
		Dictionary<string, object> result = new Dictionary<string, object>();
		result.Add(ArtPointKey, artPoint);
		return result;
	}
	
	public override void setSharedData(Dictionary<string, object> sharedData)
	{
		object artPointObject;
		if(sharedData.TryGetValue(ArtPointKey, out artPointObject))
		{
			// Because this bypasses the setter, there is no LookAt here. The else branch in Start
			// applies it when this runs before Start.
			artPoint_ = (Vector3)artPointObject;
		}
	}
	
	/// <summary>
	/// The IUnitsCommunication members below are empty: the tower reports itself as non-human and
	/// ignores greetings and fight calls.
	/// </summary>
	public bool isHuman()
	{
		return false;
	}
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	public void SayBye(HumanBase opponent)
	{}
	
	public void SayHello(HumanBase opponent)
	{}
	
	public void SayByeToOpponents()
	{}

	public void Hello(IUnitsCommunication sender)
	{}
	
	public void Bye(IUnitsCommunication sender)
	{}
	
	public void LetsFight(IUnitsCommunication sender)
	{}
	
	public void Fight(IUnitsCommunication sender)
	{}
	
	private void onCloseMenu(bool isCaptured)
	{
		// Removes the pointer only when the menu closes without being captured; the captured case
		// is handled in onTap.
		if(!isCaptured && showRallyPoint && artRallyPoint != null)
			artRallyPoint.Remove(0);
	}
	
	public override void DestroyTower()
	{
		base.DestroyTower();
		
		// If the tower goes while a point is being placed, the placing ends: the tap handler goes,
		// the menu is released and its range display cleared.
		if(isMovingRallyPoint_)
		{
			GameSettings.instance.onTap -= onTap;
			isMovingRallyPoint_ = false;
			GUI_BuildMenu.instance.ReleaseMenu();
			GUI_BuildMenu.instance.resetRange();
		}
	}
	
	/// <summary>
	/// Shoots at the given point by switching to the attack state, whatever the values of autoShot
	/// or artPoint.
	/// </summary>
	public void landmarkFire(Vector3 firePoint)
	{
		targetPosition_ = firePoint;
		changeState(TowerState_Attack, true);
	}
}
