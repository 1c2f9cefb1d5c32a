/*
 * Spawns a list of enemy prefabs one at a time along a spawn point's waypoints. StartDivision arms
 * the timer, then Update spawns a unit every spawnInterval seconds until the list runs out, and
 * each spawned enemy gets this division as its parent. Kills reported through DecreaseUnitsCount
 * count down here and in the parent wave.
 */
using UnityEngine;

public class Division : MonoBehaviour
{
    public enum DivisionType
    {
        Common,
        Flying,
        Boss,
    }

    public float spawnInterval = 1.0f;
    public uint groupSize;
    public SpawnPoint spawnPoint;
	public GameObject[] units;

    public System.Action<EnemyBase> onEnemySpawn;

	/// <summary>
	/// Time of the next spawn; 0 means the division is idle and Update does nothing.
	/// </summary>
	protected float spawnTime_ = 0.0f;
	protected int currentUnit_ = 0;
    protected Transform[] waypoints_ = null;
    protected int unitsCount_ = 0;

    /**********************************
	 * Props
	 **********************************/
	public int currentUnit { get { return currentUnit_; } }
    // общее количество юнитов в группе
    // нужно, чтобы прочитать это значение до того, как начался спавн
    public int InitialUnitsCount { get { return units.Length; } }
    // кол-во юнитов, которые должны идти этой дивизией
    public int UnitsCount { get { return unitsCount_; } }
    public Wave ParentWave { get; set; }
    public DivisionType divisionType { get { return getDivisionType(); } }
	public bool hasUnits { get { return currentUnit_ < units.Length; } }

    /**********************************
	 * Public interface
	 **********************************/
	public void StartDivision()
	{
		// Setting the time to now makes the first unit spawn on the next Update; waypoints_ must
		// be captured here before Update reads it.
		spawnTime_ = Time.time;
        waypoints_ = spawnPoint.waypoints;
        unitsCount_ = units.Length;
	}

	/// <summary>
	/// Rewinds to the first unit and stops spawning until StartDivision runs again; unitsCount_ is
	/// left as it is.
	/// </summary>
	public void resetDivision()
	{
		spawnTime_ = 0.0f;
		currentUnit_ = 0;
	}

	public void markAsEverybodyOut()
	{
		// Makes hasUnits false and getNextUnit return null, so the next spawn tick puts the
		// division back to idle.
		currentUnit_ = units.Length;
	}

    public void DecreaseUnitsCount()
    {
        unitsCount_--;
        if (ParentWave != null)
        {
            ParentWave.DecreaseUnitsCount();
        }
    }

    /**********************************
	 * Partial scope
	 **********************************/
    GameObject getNextUnit()
    {
        if (currentUnit_ >= units.Length)
            return null;

        GameObject nextUnit = units[currentUnit_];
        ++currentUnit_;
        return nextUnit;
    }

	private DivisionType getDivisionType()
	{
		DivisionType result = DivisionType.Common;
		// Any flying prefab makes the result Flying, but the first prefab whose power reaches
		// bossPower returns Boss at once; an empty list stays Common.
		foreach (var enemy in units){
			var enemyTemplate = enemy.GetComponent<EnemyBase>();
			if (enemyTemplate.isFlying)
				result = DivisionType.Flying;

			if (enemyTemplate.power >= GameSettings.instance.bossPower){
				result = DivisionType.Boss;
				break;
			}
		}
		return result;
	}

	void Update ()
	{
		if(spawnTime_ == 0.0f){
			return;
		}

		if (Time.time >= spawnTime_)
		{
			GameObject nextUnitToSpawn = getNextUnit();
			if (nextUnitToSpawn == null) {
				spawnTime_ = 0.0f;
				return;
			} else {
				spawnTime_ = Time.time + spawnInterval;
			}

			// Waypoint 0 is the spawn position, and the remaining waypoints become destinations in
			// order.
			Vector3 spawnPos = waypoints_[0].position;
			EnemyBase newEnemy = UnitsLayer.instance.SpawnUnit(nextUnitToSpawn, spawnPos, false) as EnemyBase;
			for (int i = 1; i < waypoints_.Length; i++) {
                newEnemy.AddDestination(waypoints_[i].position);
			}  

            newEnemy.ParentDivision = this;
            OnEnemySpawned(newEnemy);
        }
	}

    protected virtual void OnEnemySpawned(EnemyBase enemy)
    {
        if (onEnemySpawn != null)
        {
            onEnemySpawn(enemy);
        }
        // зовет экшн на ивенте, храня в себе родителеское событие
        if (ParentWave.onEnemySpawn != null)
        {
            ParentWave.onEnemySpawn(enemy);
        }

		// The && short-circuit keeps names containing "custom" out of the list. The tip and the
		// social post happen only when addToList returns true for this name.
		if (!enemy.name.Contains("custom") && StatisticsController.instance.addToList(StatisticsController.Lists.Enemies, enemy.name))
        {
			Tips.instance.newEnemy(enemy);

			VALRORIOSocial.FacebookPostAction(VALRORIOSocial.OGActions.Encounter,
			                             VALRORIOSocial.OGTypes.NewEnemy,
			                             enemy.name,
			                             "enemies/" + enemy.name + ".jpg",
			                             false);
			if(enemy.name == "Summoner"){
				MobsAbilities summones = enemy.GetComponent<MobsAbilities>();
				// A Summoner also registers its summoned mob prefabs and shows their tips, without
				// the "custom" check or the social post.
				foreach(var s in summones.summonMob){
					StatisticsController.instance.addToList(StatisticsController.Lists.Enemies, s.name);
					Tips.instance.newEnemy(s.GetComponent<EnemyBase>());
				}
			}
        }
    }
}
