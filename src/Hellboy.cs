/*
 * Summons a unit at the clicked road point that lives for the upgraded lifetime, then puts the
 * ability on cooldown. execute checks readiness and the raycast, records statistics and calls
 * executeInternal, which spawns the unit and starts killHellboy. stop and rewinds end the unit
 * through the killHellboyNow_ flag. isCast stays true while the unit lives, so the ability is not
 * ready during that time.
 */
using UnityEngine;
using System.Collections;

public class Hellboy : Ability {
	public GameObject abilityEffect;
	public GameObject unitToSpawn;
	
	public int abilityDamage = 6;
	public float abilityRadius = 80;
	public float abilityTime = 10;
	
	HumanBase hellboy;
	bool killHellboyNow_;
	
	protected override string abilityName {
		get {
			return "Hellboy";	
		}
	}
	
	protected override bool isContinuous {
		get {
			return true;
		}
	}
	
	float bornTime;

	public override bool isReady {
		get { return Time.time >= delay && !isCast; }
	}
	
	public override float upgradedAbilityCooldown {
		get {
			// Zero marks the cached value as not yet computed: abilityCooldown 30 with a skill
			// value of 0.8 caches 24.
			if (upgradedAbilityCooldown_ == 0) {
				upgradedAbilityCooldown_ = abilityCooldown*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyCooldown);
			}
			return upgradedAbilityCooldown_;
		}
	}
	
	public override float upgradedLifeTime {
		get {
			if (upgradedLifeTime_ == 0) {
				upgradedLifeTime_ = abilityTime*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyTime);
			}
			return upgradedLifeTime_;
		}
	}
	
	public override void execute() {
		if (isReady) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000, (int)GameSettings.instance.roadLayer)) {
				stat_SummonHellboy();
				StatisticsController.instance.addAbilityLandmarkRewindCount("Hellboy", -1);
				OnlineStat_AbilityUse();
				executeInternal(hit.point);
			}
		}
	}
	
	void executeInternal(Vector3 position) {
		onCast();
		
		// Set here and set again by killHellboy when the unit dies, so the cooldown counts from
		// the unit's death.
		delay = Time.time + upgradedAbilityCooldown;
		hellboy = UnitsLayer.instance.SpawnUnit(unitToSpawn, position, true);
		killHellboyNow_ = false;
		
		GameSettings.instance.abilityIsCast = true;
		bornTime = Time.time;
		StartCoroutine( killHellboy() );
	}
	
	protected override void Start() {
		base.Start();
	}
	
	public override void stop() {
		base.stop();
		killHellboyNow_ = true;
	}
	
	protected override void onRewindToSnapshot(int arg1, WavesManager.WaveSnapshot waveSnapshot) {
		var hellboySnapshot = waveSnapshot.extra[abilityName] as HellboySnapshost;
		if (hellboySnapshot == null) {
			return;
		}
		
		// Only flags the living unit for removal; killHellboy ends it within a second.
		if (hellboy != null) {
			this.stop();
		}
		
		delay = hellboySnapshot.delay + Time.time;
		abilityCooldown = hellboySnapshot.abilityCooldown;
		
		bornTime = Time.time + hellboySnapshot.lifeTime;
		if (hellboySnapshot.isAlive) {
			// The respawn waits in executeWhenPreviousDone until the old unit's coroutine has
			// cleared isCast.
			StartCoroutine( executeWhenPreviousDone(hellboySnapshot) );
		} else {
			isCast = false;
		}
	}
	
	IEnumerator executeWhenPreviousDone(HellboySnapshost snapshot) {
		while (isCast) {
			yield return new WaitForFixedUpdate();
		}
		
		isCast = true;
		executeInternal(snapshot.position);
		// Overrides the values that executeInternal just set, so the remaining cooldown and the
		// unit's age match the snapshot.
		delay = snapshot.delay + Time.time;
		bornTime = Time.time + snapshot.lifeTime;
	}
	
	protected override void onWaveSnapshot(WavesManager.WaveSnapshot waveSnapshot) {
		var hellboySnapshot = new HellboySnapshost();
		hellboySnapshot.isAlive = hellboy != null;
		if (hellboy != null) {
			// Stores the elapsed age as a negative number, truncated toward zero: born at 100 and
			// saved at 107.6 gives -7. Restored at 200, bornTime becomes 193, so 7 s are already
			// counted.
			hellboySnapshot.lifeTime = (int)(bornTime - Time.time);
			hellboySnapshot.position = hellboy.returnPoint;
		}
		hellboySnapshot.delay = delay - Time.time;
		hellboySnapshot.abilityCooldown = abilityCooldown;
		
		waveSnapshot.extra[abilityName] = hellboySnapshot;
	}
	
	IEnumerator killHellboy() {
		// Checked once a second, so the unit can outlive its lifetime, or a stop, by up to a
		// second.
		while (Time.time - bornTime < upgradedLifeTime && !killHellboyNow_) {
			yield return new WaitForSeconds(1);
		}
		
		hellboy.DestroyUnit();
		delay = Time.time + upgradedAbilityCooldown;
		stat_HellboyLifeTime(Time.time - bornTime);
		
		onStopCast();
		hellboy = null;
	}
	
	protected virtual void stat_SummonHellboy() {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SummonHellboy, 1);
	}
	
	protected virtual void stat_HellboyLifeTime(float time) {
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.HellboyLifeTime, Mathf.CeilToInt(time));
	}
	
	protected virtual void OnlineStat_AbilityUse() {
		Stat.instance.sendEventWithDelay(
			 new StatEvent( 
				"ability.use"
				, GameSettings.instance.levelIndex
				, abilityName
				, null
				, null
				, WavesManager.instance.waveToShow
				, 0
				, true
			)
		);
	}
	
	class HellboySnapshost: AbilitySnapshot {
		public int lifeTime { get; set; }
		public bool isAlive { get; set; }
		public Vector3 position { get; set; }
	}
}
