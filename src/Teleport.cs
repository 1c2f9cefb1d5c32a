/*
 * Runs a placed teleport zone. Each frame it passes live enemies within 30 units to teleportUnit.
 * If onMayTeleport agrees, that method stops the enemy fighting, may damage it and fades it out.
 * After the fade, TeleportEffect moves the enemy back along its path and it fades in.
 * teleportedEnemies holds enemies from acceptance until their fade-out ends, so TeleportAbility
 * can wait for it to empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class Teleport : MonoBehaviour {
	public delegate bool onMayTeleportDelegate();	
	private const float enemyFadeDuration = 0.5f;
	
	public GameObject teleportEndEffect;
	 /// <summary>
	/// This event is executed before teleporting unit (you can add smth bonus here)
	/// </summary>
	public event onMayTeleportDelegate onMayTeleport;

	public float teleportDistance = 100;
	float teleportRadius;
	float buildTime_;
	/// <summary>
	/// Total enemies ever accepted; unlike teleportedEnemies, it is only ever incremented.
	/// </summary>
	int teleportedEnemiesCount_;
	float dealDamagePercentOfHealth_;
	List<EnemyBase> teleportedEnemies = new List<EnemyBase>();
	
	/// <summary>
	/// Multiplier on the enemy's current health, applied as extra damage on acceptance: 0.1 on 250
	/// health deals (int)25 = 25; zero or less skips damage.
	/// </summary>
	public float dealDamagePercentOfHealth
	{
		get
		{
			return dealDamagePercentOfHealth_;
		}
		set
		{
			dealDamagePercentOfHealth_ = value;
		}
	}
	
	/// <summary>
	/// Time.time captured in Awake; TeleportAbility measures the zone's lifetime from it.
	/// </summary>
	public float buildTime
	{
		get
		{
			return buildTime_;
		}
	}

	public int teleportedEnemiesCount
	{
		get
		{
			return teleportedEnemiesCount_;
		}
	}
	
	public int teleportingEnemiesCount
	{
		get
		{
			return teleportedEnemies.Count;
		}
	}
	
	void Awake()
	{
		buildTime_ = Time.time;
		teleportRadius = 30;
	}

	void Start()
	{
		AudioManager.instance.playSound( "abilitiesSFX/TeleportCast", null, false, false, transform.position );
	}

	public void teleportUnit(HumanBase enemy, float distance)
	{
		// With several subscribers only the last one's return value counts, as with any multicast
		// delegate; with none, every enemy is allowed.
		if(onMayTeleport != null)
		{
			if(!onMayTeleport())
		    {
				return;
		    }
		}
		// The list check keeps the per-frame radius sweep from accepting an enemy again and
		// restarting its fade while it is still in flight.
		if(!teleportedEnemies.Contains(enemy as EnemyBase))
		{
			teleportedEnemies.Add(enemy as EnemyBase);
			teleportedEnemiesCount_++;	
			if(enemy.State == HumanBase.UnitState.Fight)
			{
			    enemy.changeState(HumanBase.UnitState.WaitingForOpponent,true);				
			}

			AudioManager.instance.playSound( "abilitiesSFX/TeleportEffect", enemy.gameObject, false, false, new Vector3() );

			stat_TeleportEnemy();
			
			if(dealDamagePercentOfHealth > 0)
			{
			    var damaged = enemy.Damage(null, (int)(enemy.health * dealDamagePercentOfHealth), HumanBase.DamageType.Unresistable, HumanBase.DamageTypeExt.Default, 0, true);
			    // When Damage reports 0, the enemy is neither faded nor moved.
			    if ( damaged == 0 )
			    	return;
			}
			
			// Fades the enemy's alpha from 1 to 0 over 0.5 seconds; on completion iTween calls
			// setNewPathToEnemy on this object with the enemy as its argument.
			iTween.ValueTo(
				enemy.gameObject,
				iTween.Hash("from", 1f, "to", 0f, "time", enemyFadeDuration, "easetype", "linear", "onupdate", "setAlpha", "oncomplete", "setNewPathToEnemy", "oncompletetarget", gameObject, "oncompleteparams", enemy)
			);
		}
	}
	
	/// <summary>
	/// Runs after the fade-out: moves the enemy teleportDistance toward the start of its waypoints,
	/// fades it in, and attaches the end effect at its origin. Only then is the enemy dropped from
	/// teleportedEnemies.
	/// </summary>
	private void setNewPathToEnemy(object enemy)
	{     
		TeleportEffect te = new TeleportEffect(TeleportEffect.TeleportMode.Teleport);
        te.teleportUnit(enemy as EnemyBase, teleportDistance, true);
	
		iTween.ValueTo(
				(enemy as EnemyBase).gameObject,
				iTween.Hash("from", 0f, "to", 1f, "time", enemyFadeDuration, "easetype", "linear", "onupdate", "setAlpha")
		);
		
		if(teleportEndEffect != null)
		{
			GameObject new_teleportEndEffect = Instantiate(teleportEndEffect) as GameObject;
			new_teleportEndEffect.transform.parent = (enemy as EnemyBase).transform;
			new_teleportEndEffect.transform.localPosition = Vector3.zero;
		}

		teleportedEnemies.Remove(enemy as EnemyBase);
	}
	
	void Update()
	{
		UnitsLayer.instance.ApplyToAllInRadius(this.transform.position, teleportRadius, UnitsLayer.liveActualEnemies, teleportUnit);

        // The loop runs backwards so RemoveAt skips no entries; destroyed enemies compare equal to
        // null in Unity and are pruned here.
        for (int i = teleportedEnemies.Count - 1; i >= 0; i--) {
            if (teleportedEnemies[i] == null) {
                teleportedEnemies.RemoveAt(i);
            }
        }
	}
	
	protected virtual void stat_TeleportEnemy()
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.Teleport, 1);
	}
}
