/*
 * Tower that keeps a fixed number of allied units near an exit point on the road. Start spawns
 * unitsCount units around that point and greets each through SayHello. The point is found on a
 * circle around the tower unless shared data already supplied one. When a unit leaves, Bye frees
 * its slot in units_ and sets a respawn time, and Update refills free slots after that time. The
 * build menu adds a rally point button that captures the menu and waits for one tap, which moves
 * the exit point and walks or teleports the units there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitsTower : TowerBase, BuildMenuExtender, IUnitsCommunication {
    private const string RallyPointerObjectPath = "GUI/BuildMenu/RallyPointer";

    private const string ExitPointKey = "ExitPoint";

    /// <summary>
    /// FindExitPoint tries this many evenly spaced directions, 360/32 = 11.25 degrees apart.
    /// </summary>
    private const int sidesCount = 32;

    public GameObject unitPrefab;
	public int unitsCount = 3;

    /// <summary>
    /// Distance from the exit point to each unit's spot; exitPointShift spaces the units evenly on
    /// this circle.
    /// </summary>
    public float spawnGroupRadius = 7f;

    protected bool isMovingRallyPoint_ = false;

    protected Vector3 exitPoint_;
	
	protected LayerMask roadLayer_;
	protected IUnitsCommunication[] units_;

	private GUI_BuildMenu buildMenu_;

    private RallyPointer RallyPoint;

    /// <summary>
    /// Time after which Update may refill an empty slot; it stays 0 until the first Bye.
    /// </summary>
    protected float timeToRespawn_ = 0;
	
	public void initWithTemplate(UnitsTower template){
		base.initWithTemplate(template);
		
		unitPrefab  = template.unitPrefab;
		unitsCount  = template.unitsCount;
        spawnGroupRadius = template.spawnGroupRadius;
	}

    public override DamageRange upgradedDamage { 
        get { 
            return Damage * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerDamage);
        } 
    }

    /// <summary>
    /// Also serves as the respawn delay, because Bye adds it to the current time.
    /// </summary>
    public override float upgradedReloadTime { 
        get { 
            return ReloadTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerRespawn);
        } 
    }
    
    /// <summary>
    /// The cast truncates: Cost 75 with a skill value of 0.5 gives 37.
    /// </summary>
    public override int upgradedCost { 
        get { 
            return (int)(Cost * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.UnitstowerBuyprice));
        } 
    }

    public override int upgradedRange {
        get {
            return Range;
        }
    }
	
	/// <summary>
	/// Tries candidates at half the tower's Range (integer division, so 101 gives 50), 5 units
	/// above the tower. It starts along +z and turns toward +x in 11.25-degree steps, returning the
	/// first point where every unit's shifted spot is on the road. If none qualifies it returns
	/// Vector3.zero. units_ must already be allocated.
	/// </summary>
	protected Vector3 FindExitPoint() {		
		float step = 360f / sidesCount;
		int radius = this.Range /2;
		Vector3 selfPosition = transform.position;
		selfPosition.y += 5f; 
		for(int i = 0; i < sidesCount; ++i) {
			float angle = step * i;
		
			Quaternion mult = Quaternion.Euler(0, angle, 0);
			Vector3 newPosition = mult * Vector3.forward * radius + selfPosition;
			
			bool ok = true;
			
			for(int j = 0; j < this.units_.Length; ++j) {
                if (!NavigationSystem.instance.IsOnTheRoad(newPosition + this.exitPointShift(j))) {
					ok = false;
					break;
				}
            }
			
			if (ok) {
				return newPosition;
			}
		}
		
		return new Vector3();
	}

    /// <summary>
    /// Offset of slot i on a circle of spawnGroupRadius around the exit point. With 3 units and
    /// radius 7, slot 0 is (0, 0, 7), slot 1 is turned 120 degrees and slot 2 is turned 240
    /// degrees.
    /// </summary>
    protected Vector3 exitPointShift(int i) {
        float step = 360f / units_.Length;
        float angle = step * i;
        
        Quaternion mult = Quaternion.Euler(0, angle, 0);
        Vector3 newPosition = mult * Vector3.forward * spawnGroupRadius;
        return newPosition;
    }
    
    /// <summary>
    /// Index of the first null slot, or -1 when all are filled.
    /// </summary>
    protected int findFreeSlot() {
		for(int i = 0; i < units_.Length; ++i) {
			if (units_[i] == null) {
				return i;
			}
		}
		return -1;
	}

    /// <summary>
    /// Places the unit at the exit point plus its slot offset, then calls SayHello so the unit
    /// receives Hello from this tower.
    /// </summary>
    private HumanBase SpawnUnit(Vector3 shift) {

        var spawnedUnit = UnitsLayer.instance.SpawnUnit(unitPrefab, exitPoint_ + shift);
        SayHello(spawnedUnit);
        
        return spawnedUnit;
    }

    /// <summary>
    /// Shares only the exit point. Start searches for a new one only while exitPoint_ is still
    /// zero, so a tower given this data keeps the shared point.
    /// </summary>
    public override Dictionary<string, object> getSharedData() {
        var result = new Dictionary<string, object>();
        result.Add(ExitPointKey, exitPoint_);
        return result;
    }

    public override void setSharedData(Dictionary<string, object> sharedData) {
        object result;
        if (sharedData.TryGetValue(ExitPointKey, out result)) {
            // The stored object is unboxed and must be a Vector3.
            exitPoint_ = (Vector3)result;
        }
    }

    protected void Awake() {
        
    }

	void Start() {

        // Allocated first because FindExitPoint and exitPointShift later in this method read its
        // length.
        units_ = new IUnitsCommunication[this.unitsCount];

		base.Start();
		
		roadLayer_ = GameSettings.instance.roadLayer;

        if (exitPoint_ == default(Vector3)) {
		    exitPoint_ = FindExitPoint();
        }

        buildMenu_ = GUI_BuildMenu.instance;
        // The close handler removes the rally pointer unless the menu was captured.
        buildMenu_.onClose += onCloseMenu;

		for(int i = 0; i < unitsCount; ++i) {
            units_[i] = SpawnUnit(exitPointShift(i));
        }
	}
	
	/// <summary>
	/// Refills at most one slot per frame. Because timeToRespawn_ holds a single time, a later Bye
	/// also delays every other empty slot.
	/// </summary>
	void Update() {
        var freeSlot = findFreeSlot();
        if (freeSlot != -1) {
            // timeToRespawn_ is set in Bye, so a lost unit comes back one upgradedReloadTime after
            // it leaves.
            if (timeToRespawn_ < Time.time) {
                var idx = findFreeSlot();
                if (idx != -1) {
                    units_[idx] = SpawnUnit(exitPointShift(idx));
                }
            }
        }
	}
	
	/// <summary>
	/// Ends rally point editing if it is active, then destroys every unit that still has a
	/// GameObject.
	/// </summary>
	public override void DestroyTower() {
		if (isMovingRallyPoint_) {
			endMovingRallyPoint();
		}
		
		for(int i = 0; i < units_.Length; ++i) {
			var it = units_[i];
			if (it != null) {
				var gameObject = it.GetGameObject();
				if (gameObject != null) {
                    var alliedUnit = gameObject.GetComponent<HumanBase>();
                    alliedUnit.DestroyUnit();
				}
			}
		}
	}

    void OnDrawGizmos()
    {
        if (GameSettings.instance != null)
        {
            Vector3 newPosition = FindExitPoint();
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(newPosition, 4);
        }
        else
            Debug.Log("There is no GameSettings in Scene!");
        
    }

    /// <summary>
    /// Clears only the first slot that holds this exact reference; a unit not in units_ changes
    /// nothing.
    /// </summary>
    protected void removeUnit(IUnitsCommunication opponent) {
		for(int i = 0; i < this.units_.Length; ++i) {
			if (this.units_[i] == opponent) {
				this.units_[i] = null;
				break;
			}
		}
	}

	/// <summary>
	/// The height is forced to 5 above the tower before any check. The point must be on a road and
	/// within upgradedRange; otherwise the method returns false and changes nothing.
	/// </summary>
	public bool setRallyPoint(Vector3 position) {
        position.y = transform.position.y + 5.0f;
        var roadPassport = RoadPassport.getRoad(position);

        var result = roadPassport != null && 
                    TheGame.isInRange(transform.position, upgradedRange, position);
                     
		if (!result) {           
			return false;
		}        

		// roadId takes the first slot's road. A slot off the road, or on a different road, rejects
		// the point.
		int? roadId = null;
        for (int i = 0; i < units_.Length; i++ ) {
            var p = RoadPassport.getRoad(position + exitPointShift(i));
            if (p == null) {
                result = false;
                break;
			} else if (!roadId.HasValue) {
				roadId = p.roadId;
			} else if (roadId.Value != p.roadId) {
				result = false;
				break;
			}
        }
        
        if (!result) {      
			return result;
        }

        this.exitPoint_ = position;
        RallyPoint.ChangePosition(position);
        
		for(int i = 0; i < units_.Length; ++i) {
            var it = units_[i];
            
			if (it == null) {
				continue;
			}
			
            var agent = it.GetGameObject().GetComponent<AlliedUnit>();
            
			if (agent == null) {
				continue;
			}

			// Units on a different road from the new point are teleported to their slot at
			// baseHeight and play the born effect. Units already on that road walk there through
			// setRallyPoint.
			if (agent.roadId != roadPassport.roadId) {
                var shiftedPosition = exitPoint_ + exitPointShift(i);
                shiftedPosition.y = GameSettings.instance.baseHeight;
                agent.roadId = roadPassport.roadId;                
                agent.teleportToRallyPoint(shiftedPosition);
                
                var mobEffects = agent.GetComponent<MobsEffects>();
                if (mobEffects != null) {
                    mobEffects.playEffect(MobsEffects.EffectType.born);
                }

			} else {
                agent.setRallyPoint(exitPoint_ + exitPointShift(i));
            }
        }

        return result;
    }

    private IEnumerator enableNavMeshAgent(UnityEngine.NavMeshAgent agent) {
        yield return new WaitForFixedUpdate();
        agent.enabled = true;
    }
    
    /// <summary>
    /// Frees the slot first and then tells the unit Bye. Unlike Bye on this tower, it sets no
    /// respawn time.
    /// </summary>
    public void SayBye(HumanBase opponent) {
        removeUnit(opponent);
		opponent.Bye(this);
	}

	public void SayHello(HumanBase opponent) {
		opponent.Hello(this);
	}
	
    /// <summary>
    /// Tells each remaining unit Bye without clearing any slots here.
    /// </summary>
    public void SayByeToOpponents() {
		for(int i = 0; i < units_.Length; ++i) {
			if (units_[i] == null) {
				continue;
			}
			units_[i].Bye(this);
		}
	}
	
	public void Hello(IUnitsCommunication sender) {
		
	}
	
	/// <summary>
	/// A unit calls this when it leaves, which frees its slot and starts the respawn delay.
	/// </summary>
	public void Bye(IUnitsCommunication sender) {
		removeUnit(sender);
        // Uses upgradedReloadTime, so the respawn skill applies.
        timeToRespawn_ = Time.time + upgradedReloadTime;
	}
	
	public void LetsFight(IUnitsCommunication sender) {
		
	}
	
	public void Fight(IUnitsCommunication sender) {
		
	}

    #region IHuman implementation
    public bool isHuman() {
		return false;
	}
	#endregion
	#region ITower implementation
	public GameObject GetGameObject () {
		return gameObject;
	}
	#endregion

	#region BuildMenuExtender implementation 
	/// <summary>
	/// Takes a button from the rally point pool, places it under parent and hooks its click. It
	/// then creates a rally pointer 160 units above the exit point as a child of the tower, which
	/// onCloseMenu and endMovingRallyPoint later remove.
	/// </summary>
	public List<GuiBuildMenuButton> getExtraButtons(GUI_BuildMenu menu, Transform parent) {
        var position = GUI_BuildMenuButton.calculateButtonPosition(36, 20);
        var button = PoolsAggregator.instance.rallyPointPool.getGameObject().GetComponent<GuiBuildMenuButton>();

        button.transform.position = position;
        button.transform.parent = parent;
        button.onClick += onRallyPointButton;

        RallyPoint = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load(RallyPointerObjectPath), exitPoint_ + new Vector3(0, 160.0f, 0), Quaternion.identity)).GetComponent<RallyPointer>();
        RallyPoint.transform.parent = transform;

        List<GuiBuildMenuButton> buttons = new List<GuiBuildMenuButton>();
        buttons.Add(button);

        return buttons;
    }

    public void resetExtraButtons() {
        PoolsAggregator.instance.rallyPointPool.recycleAllGameObject();
    }

    /// <summary>
    /// Waits for a tap, then captures and closes the menu and shows the tower's range. The menu
    /// stays captured until endMovingRallyPoint releases it.
    /// </summary>
    private void onRallyPointButton(GuiBuildMenuButton button) {
        this.startMovingRallyPoint();

        buildMenu_.CaptureMenu();
        buildMenu_.closeMenu(false);
        buildMenu_.createRange(gameObject);
    }

    private void startMovingRallyPoint() {
        isMovingRallyPoint_ = true;
        GameSettings.instance.onTap += onTap;
    }
    
    /// <summary>
    /// Undoes startMovingRallyPoint and removes the pointer; RallyPoint must have been created by
    /// getExtraButtons first.
    /// </summary>
    private void endMovingRallyPoint() {
        isMovingRallyPoint_ = false;
        GameSettings.instance.onTap -= onTap;

        buildMenu_.ReleaseMenu();
        buildMenu_.closeMenu(false);
        RallyPoint.Remove(3);
    }

    /// <summary>
    /// The first tap always ends editing, whether or not setRallyPoint accepted the position.
    /// </summary>
    private void onTap(Vector3 position) {
        this.setRallyPoint(position);

        this.endMovingRallyPoint();
    }

    /// <summary>
    /// A normal close removes the pointer; a captured close, made while choosing the rally point,
    /// keeps it.
    /// </summary>
    private void onCloseMenu(bool isCaptured) {
        if (!isCaptured && RallyPoint != null) {
            RallyPoint.Remove(0);
        }
    }
    #endregion
}
