/*
 * Places a Teleport zone on the road under the mouse when the ability is ready and configures it
 * from skill-tree values. The cast ends once the zone has expired or filled its quota and no enemy
 * is still fading. Skill-adjusted values are computed on first read and then cached. The cooldown
 * timestamp delay is set at cast and set again when the zone is removed.
 */
using UnityEngine;

public class TeleportAbility : Ability {
	public GameObject teleportObject;
	
	public int enemiesCountToTeleport = 1;
	public int teleportDuration = 10;
	public float teleportDistance = 100;
	
	Teleport teleport;
	
	protected override string abilityName {
			get { return "TeleportAbility"; }
	}
	
	protected override bool isContinuous {
			get { return false; }
	}
	
	/// <summary>
	/// delay is a Time.time timestamp; the ability is ready once that time has passed and no cast
	/// is active.
	/// </summary>
	public override bool isReady {
			get { return Time.time >= delay && !isCast; }
	}
	
	public override float upgradedAbilityCooldown {
			get {
				// Cached after the first read, though a computed 0 is recomputed on every read.
				// For example, cooldown 20 with skill value 0.8 gives 16.
				if (upgradedAbilityCooldown_ == 0)
					upgradedAbilityCooldown_ = abilityCooldown * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.TeleportCooldown);
				return upgradedAbilityCooldown_;
			}
	}
	
	public override float upgradedLifeTime {
		get {			
			if (upgradedLifeTime_ == 0)
				upgradedLifeTime_ = teleportDuration * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.TeleportTime);			
			return upgradedLifeTime_;
		}
	}
	
	protected float upgradedTeleportDistance_;
	public virtual float upgradedTeleportDistance {
		get {			
			if (upgradedTeleportDistance_ == 0)
				upgradedTeleportDistance_ = teleportDistance * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.TeleportRange);			
			return upgradedTeleportDistance_;
		}
	}
	
	protected int upgradedEnemiesCountToTeleport_;
	public virtual int upgradedEnemiesCountToTeleport {
		get {			
			// The skill value is truncated to int before adding, so base 1 plus 2.7 gives 3.
			if (upgradedEnemiesCountToTeleport_ == 0)
				upgradedEnemiesCountToTeleport_ = enemiesCountToTeleport + (int)SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.TeleportCount);
			return upgradedEnemiesCountToTeleport_;
		}
	}
	
	void Update()
	{
		// Destroy takes effect at frame end, after which teleport tests false, so this block runs
		// once per zone.
		if(teleport &&  !checkTeleport() && teleport.teleportingEnemiesCount == 0)
		{
			Destroy(teleport.gameObject);
			delay = Time.time + upgradedAbilityCooldown;
			onStopCast();
		}		
	}
	
	public override void execute()
	{
		if(isReady)
		{
			Ray landmarkPlacementRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if( Physics.Raycast(landmarkPlacementRay, out hit, 1000, (int)GameSettings.instance.roadLayer ) )
			{
				onCast();
				delay = Time.time + upgradedAbilityCooldown;
				// The cooldown starts here and is restarted in Update when the zone is removed.
				teleport = ((GameObject)Instantiate( teleportObject, hit.point, new Quaternion(0, 0, 0, 0) )).GetComponent<Teleport>();
				teleport.teleportDistance = upgradedTeleportDistance;
				teleport.dealDamagePercentOfHealth = SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.TeleportDamage);
				// Hooking checkTeleport makes the zone refuse new enemies once it has expired or
				// is full.
				teleport.onMayTeleport += checkTeleport;

				StatisticsController.instance.addAbilityLandmarkRewindCount( "Teleport", -1 );
				OnlineStat_AbilityUse();
				GameSettings.instance.abilityIsCast = true;		
			}

		}
	}
	
	bool checkTeleport()
	{
		// The zone checks this before incrementing its count, so a quota of 3 admits at most 3
		// enemies. A zone built at 100 s with lifetime 10 accepts enemies until 110 s.
		if(teleport.buildTime + upgradedLifeTime < Time.time || teleport.teleportedEnemiesCount >= upgradedEnemiesCountToTeleport)
		{
			return false;
		}
	    else
		{
			return true;
		}
	}

	protected virtual void OnlineStat_AbilityUse()
	{
		Stat.instance.sendEventWithDelay( new StatEvent(
			"ability.use",
			GameSettings.instance.levelIndex,
			"Teleport",
			null, //string abilityLocationType
			null, //string abilityLocationId
			WavesManager.instance.waveToShow ) );
	}
}
