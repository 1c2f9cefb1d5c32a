/*
 * Drives a hostile unit on top of HumanBase. It spawns running, and on death it leaves its
 * Division, expires its buffs and fades out over timeToFade before it destroys itself. Reaching
 * the end of its route while hostile counts as a loss for the player. When the unit switches to
 * the allied side it saves a copy of its route, and switching back restores that route and sends
 * it running again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(NavMeshAgent))]
public class EnemyBase : HumanBase {

    public int power = 1;
    public int reward;    
    public int rewardBonus;

    public float timeToFade = 5.0f;
    /// <summary>
    /// Set in OnDie; Update measures the fade from it.
    /// </summary>
    protected float timeOfDeath_;
	
	/// <summary>
	/// A route snapshot taken when the unit turns allied; OnIsAlliedChanged restores it when the
	/// unit turns back.
	/// </summary>
	Vector3[] savedRoute;

    public Division ParentDivision { get; set; }    
	
	protected void Start()
	{
        isAllied = false;
	    
	    base.Start();
        InitHuman(HumanBase.UnitState.Run);
        InitItem();
	}
	
	public override object saveState()
	{		
		HumanBaseState state = base.saveState() as HumanBaseState;
		state.parentDivision = ParentDivision;
		// The route is saved only while allied, because only then does savedRoute differ from the
		// live route.
		if(isAllied)
			state.route = savedRoute;
		return state;
	}
	
	public override void restoreState(object data)
	{
		HumanBaseState state = data as HumanBaseState;
		base.restoreState(state);
		ParentDivision = state.parentDivision;		
	}
	
	public override void initWithTemplate(HumanBase template)
	{
		base.initWithTemplate(template);
		
		EnemyBase enemyBaseTemplate = template as EnemyBase;
		if(enemyBaseTemplate == null)
			return;
		this.reward = enemyBaseTemplate.reward;
		this.power = enemyBaseTemplate.power;
		this.timeToFade = enemyBaseTemplate.timeToFade;				
		// Health comes from the template but is passed through the EasyPlay scaling, not copied as
		// is.
		this.health = (int)EasyPlay.instance.easyPlayEnemyHealth(enemyBaseTemplate.health);
	}

    protected void Update()
    {
		base.Update();		
        UpdateItem();
        if (State == HumanBase.UnitState.Die)
        {
            // dying
            GetComponent<NavMeshAgent>().speed = 0;
            // Alpha falls linearly toward zero. For example, timeToFade 5 and 2 seconds since
            // death give alpha 0.6, and the unit is destroyed after 5 seconds.
            float timeSinceDeath = (Time.time - timeOfDeath_);
            if (timeSinceDeath > timeToFade)
            {
                // destroy me!
                DestroyUnit(); 
            }
            else
            {
                // fade me!
                setAlpha( (timeToFade - timeSinceDeath) / timeToFade);
            }
        }
    }

    public override void LetsFight(IUnitsCommunication sender)
    {
        base.LetsFight(sender);
        if (State != UnitState.Fight)
        {
            State = UnitState.WaitingForOpponent;
        }
    }

    /// <summary>
    /// While the unit is hostile, the division count drops here as well as on death, and reaching
    /// the end counts as a win.
    /// </summary>
    protected override void OnNoMoreWaypoints()
    {
        base.OnNoMoreWaypoints();
        if(!isAllied && ParentDivision != null)
        {
            ParentDivision.DecreaseUnitsCount();
        }
		if(!isAllied)
		{
	        TheGame.instance.OnEnemyWin(this);
		}
	}
	
	public override int Damage(HumanBase sender, int amount, DamageType damageType = DamageType.Unresistable, DamageTypeExt damageTypeExt = DamageTypeExt.Default, float armorreduce = 0.0f, bool isBlooded = true)
	{
		return base.Damage(sender, amount, damageType, damageTypeExt, armorreduce, isBlooded);
	}

    protected override void OnDie()
    {
        clearScheduledActions();
        changeState(UnitState.Die);
        timeOfDeath_ = Time.time;
        // The new tag drops the corpse out of the Tag.Enemy filters in UnitsLayer, such as
        // onlyEnemies used by mortar splash.
        tag = Tag.DeadEnemy;
		GetComponent<NavMeshAgent>().enabled = false;
                
        if(ParentDivision != null)
        {
            ParentDivision.DecreaseUnitsCount();
        }
		
		foreach(HumanEffect buff in buffs_)
		{
			// Setting expiry to now ends every buff on its next check rather than removing them
			// during death.
			buff.ExpireTime = Time.time;
		}

        TheGame.instance.OnEnemyDied(this);
    }
	
	public override void Bye(IUnitsCommunication sender)
	{
		// If the departing opponent was the current target, the unit switches to the first one
		// left; with none left, an allied unit waits and a hostile one resumes its run.
		opponents_.Remove(sender);
		if(target == sender)
		{
			if(opponents_.Count > 0)
			{
				IUnitsCommunication newTarget = opponents_.First();
				target = newTarget.GetGameObject().GetComponent<HumanBase>();
				LookAt(target.transform.position);
			}
			else
			{
				if(isAllied)
				{
					changeState(UnitState.WaitingForOpponent);
				}
				else
				{
					changeState(UnitState.Run);	
				}
				target = null;
			}
		}	
	}
	
	
	string buffsAsString()
	{
		if(buffs_.Count > 0)
		{
			return string.Join(", ",
				buffs_.Select(x => x.Type.ToString()).ToArray()
			);
		}
		
		return "-";	
	}
	
	public virtual void UpdateItem()
    {
    }

    public virtual void InitItem()
    {
    }
	
	protected override void OnIsAlliedChanged()
	{		
		if(isAllied)
		{
			// Turning allied stores a copy of the route; turning back with a saved route ends
			// current fights first so the restored route starts clean.
			savedRoute = GetRouteCopy().ToArray();
		}
		else if(savedRoute != null)
		{		
			SayByeToHumans();
			target = null;
			RestoreRoute(savedRoute);
			changeState(HumanBase.UnitState.Run);
		}		
		// Only hostile units are removed on running out of waypoints.
		DestroyIfNoMoreWaypoints = !isAllied;	
		base.OnIsAlliedChanged();
	}

}
