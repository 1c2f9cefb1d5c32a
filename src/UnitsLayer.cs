/*
 * Acts as the parent object of live units. SpawnUnit fills a pooled blank object with components
 * copied from a prefab for enemy or allied templates, and instantiates anything else. DestroyUnit
 * returns units to the pool or destroys them. The queries scan child HumanBase components inside
 * an ellipse whose z axis is scaled by perspectiveFactor. Teleport runs as fade out, move and fade
 * in through chained iTween callbacks. Start builds the pool, so it must run before enemies or
 * allies are spawned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent (typeof (DepthCorrection2D))]
[RequireComponent (typeof(FightingEffect))]

public class UnitsLayer : MonoBehaviour {  
	
	static UnitsLayer instance_;
	public static UnitsLayer instance
	{
		get 
		{
			if (instance_ == null)
			{
				// The singleton is the component on the scene object named "UnitsLayer".
				instance_ = GameObject.Find("UnitsLayer").GetComponent<UnitsLayer>();
			}
			return instance_;
		}
	}
	
	public Transform inivisibleUnitsPosition;
	public int enemiesPoolSize = 30;
	public int incrasePoolStep = 10;
	public float teleportFadeDuration = 0.5f;
	ObjectsPool enemiesPool_;
	
	public UnitsLayer()
	{		
	}
	
	void Awake()
	{
		
	}
	
	
	protected void Start () 
	{
		if(inivisibleUnitsPosition == null)
		{
			Debug.LogError("inivisibleUnitsPosition is not assigned! UnitsLayer.");
			return;
		}	
		
		// Pooled objects start from the EnemyTemplate resource at the hidden position, and
		// resetEnemy runs on each returned object.
		enemiesPool_ = new ObjectsPool(enemiesPoolSize, incrasePoolStep, "GameObjects/EnemyTemplate", inivisibleUnitsPosition.position, resetEnemy, null);
		enemiesPool_.cooldown = true;
	}
	
	
	/// <summary>
	/// Strips every per-unit component so a recycled object is blank, and parents it under
	/// PoolsAggregator so this layer's child queries no longer see it.
	/// </summary>
	void resetEnemy(GameObject go)
	{
		go.name = "MockUnit";
		go.transform.parent = PoolsAggregator.instance.transform;
		go.transform.localScale = Vector3.one;		
		
		EnemyBase itemEnemy = go.GetComponent<EnemyBase>();
		AlliedUnit itemAlliedUnit = go.GetComponent<AlliedUnit>();
		MobsAbilities itemMobAbilities = go.GetComponent<MobsAbilities>();
		MobsEffects itemMobEffects = go.GetComponent<MobsEffects>();
		NavMeshAgent itemNavMeshAgent = go.GetComponent<NavMeshAgent>();
		Decals itemDecals = go.GetComponent<Decals>();		
		AsyncLoadableObject itemLoadableObject = go.GetComponent<AsyncLoadableObject>();
		
		if(itemEnemy != null) Destroy(itemEnemy);
		if(itemAlliedUnit != null) Destroy(itemAlliedUnit);
		if(itemMobAbilities != null) Destroy(itemMobAbilities);
		if(itemMobEffects != null) 
		{
			itemMobEffects.destroyInstantinateEffects();
			Destroy(itemMobEffects);
		}
		// The NavMeshAgent is disabled rather than destroyed because initUnit re-enables the same
		// agent on reuse.
		if(itemNavMeshAgent != null) itemNavMeshAgent.enabled = false;
		if(itemDecals != null) Destroy(itemDecals);		
		if(itemLoadableObject != null) Destroy(itemLoadableObject);
		
		PackedSprite[] itemPackedSprites = go.transform.GetComponentsInChildren<PackedSprite>();
		foreach(PackedSprite curSprite in itemPackedSprites)
			curSprite.Clear();
		
	}
	
	/// <summary>
	/// Copies sprites first so the SuperSprite exists before the behaviours are added. It then adds
	/// clones of each template component, configured through initWithTemplate.
	/// </summary>
	void initUnit(GameObject unit, GameObject template, bool preloadTextures = false)
	{
		SuperSprite templateSprite = unit.transform.GetComponentInChildren<SuperSprite>();
		List<PackedSprite> packedSprites = Utils.copySprites(unit, template);
		templateSprite.initFromSprites(packedSprites);
		
		EnemyBase unitEnemy = template.GetComponent<EnemyBase>();
		AlliedUnit unitAlliedUnit = template.GetComponent<AlliedUnit>();
        HumanBase unitHuman = template.GetComponent<HumanBase>();
        Banshee unitBanshee = template.GetComponent<Banshee>();
        HellboyUnit unitHellboyUnit = template.GetComponent<HellboyUnit>();
		Decals unitDecals = template.GetComponent<Decals>();	
		MobsAbilities unitMobsAbilities = template.GetComponent<MobsAbilities>();
		MobsEffects unitMobsEffects = template.GetComponent<MobsEffects>();
		AsyncLoadableObject unitLoadableObject = template.GetComponent<AsyncLoadableObject>();
		
		if(unitLoadableObject != null)
		{
			AsyncLoadableObject unitLoadableObjectCopy = unit.AddComponent<AsyncLoadableObject>();		
			// Textures preload in the order Born, Idle, Run only when the caller asks for it.
			if(unitLoadableObjectCopy != null && preloadTextures) unitLoadableObjectCopy.preload(preloadOrder);
		}
		
		if(unitEnemy != null)
		{		
			EnemyBase clone = unit.AddComponent<EnemyBase>();
			clone.initWithTemplate(unitEnemy);
		}
		
		if(unitMobsEffects != null)
		{		
			MobsEffects clone = unit.AddComponent<MobsEffects>();
			clone.initWithTemplate(unitMobsEffects);
			// Spawn effects are delayed by two frames in a coroutine.
			StartCoroutine(playEffectsWithDelay(clone));
		}


		if(unitDecals != null)
		{		
			Decals clone = unit.AddComponent<Decals>();
			clone.initWithTemplate(unitDecals);
		}
        // At most one of these three is added, with HellboyUnit checked first, then Banshee, then
        // AlliedUnit.
        if (unitHellboyUnit != null)
        {
            HellboyUnit clone = unit.AddComponent<HellboyUnit>();
            clone.initWithTemplate(unitHellboyUnit);
        }
        else if (unitBanshee != null)
        {
            Banshee clone = unit.AddComponent<Banshee>();
            clone.initWithTemplate(unitBanshee);
        }
        else if (unitAlliedUnit != null)
        {
            AlliedUnit clone = unit.AddComponent<AlliedUnit>();
            clone.initWithTemplate(unitAlliedUnit);
        }
		
		if(unitMobsAbilities != null)
		{		
			MobsAbilities clone = unit.AddComponent<MobsAbilities>();
			clone.initWithTemplate(unitMobsAbilities);
		}

        if (unitHuman != null)
        {
            // The waypoint radius comes from GameSettings, whichever HumanBase subtype was added.
            HumanBase clone = unit.GetComponent<HumanBase>();
            clone.waypointRadius = GameSettings.instance.waypointRadius;
        }
		
		NavMeshAgent agent = unit.GetComponent<NavMeshAgent>();
		agent.enabled = true;
        
		unit.transform.parent = transform;
		
		// Every child takes the template's layer.
		Utils.applyToAllObjectsRecursively(unit.transform, (Transform x) => { x.gameObject.layer = template.layer; } );
	}
	
	/// <summary>
	/// Waits two frames before playing the spawn effects of a newly filled unit.
	/// </summary>
	IEnumerator playEffectsWithDelay(MobsEffects mobsEffects)
	{
		yield return null; //рендерер не отключен
		yield return null; //в этом кадре он отключится, но партиклы уже не проиграются
		mobsEffects.playInstantinateEffects();
	}
	
	static string[] preloadOrder = {"Born", "Idle", "Run"};
	
	public HumanBase SpawnUnit(GameObject template, Vector3 position, bool preloadTextures = false)
	{
		GameObject clone = null;
		// Only enemy or allied templates use the pool; any other template is a fresh instance.
		if(template.tag == Tag.Enemy || template.tag == Tag.Allied)
		{			
			clone = enemiesPool_.getGameObject();
			clone.transform.position = position;
			initUnit(clone, template, preloadTextures);
		}
		else
		{
			clone = Instantiate(template, position, Quaternion.Euler(0,0,0)) as GameObject;
		}
		
		// Registers the unit for depth sorting; DestroyUnit removes it again.
		DepthCorrectionFast.instance.add(clone.transform);
		
		clone.name = template.name;
		clone.transform.parent = transform;	
		HumanBase humanBase = clone.GetComponent<HumanBase>();
		
		// The road id comes from the road at the spawn point, or 0 when no road is found there.
		RoadPassport roadPassport = RoadPassport.getRoad(position);
		if(roadPassport != null)
			humanBase.roadId = roadPassport.roadId;
		else
			humanBase.roadId = 0;
		
		return humanBase;
	}
	
    public void DestroyUnit(HumanBase unit)
    {
        ObjectFromPool pooledUnit = unit.GetComponent<ObjectFromPool>();
		
        // Ends fights and buffs and unregisters from depth sorting before the object is recycled
        // or destroyed.
        unit.SayByeToOpponents();
		unit.RemoveAllBuffs();
		DepthCorrectionFast.instance.remove(unit.transform);
		if(pooledUnit != null)
			pooledUnit.recycle();
		else
        	Destroy(unit.gameObject);
    }

    public void recycleAll(Predicate<HumanBase> predicate = null)
    {
        if(predicate == null)
        {
            predicate = (HumanBase x) => true;
        }
        // The array is collected first, so recycling children does not change what the loop walks
        // over.
        HumanBase[] units = GetUnits(predicate);
        foreach(HumanBase child in units)
        {
            DestroyUnit(child);
        }
    }
	
	public static bool onlyEnemies(HumanBase human)
	{
		return human.tag == Tag.Enemy;
	}
	
	public static bool liveEnemies(HumanBase human)
	{
		return human.State != HumanBase.UnitState.Die && human.tag == Tag.Enemy;
	}
	
	/// <summary>
	/// Filters by original side rather than tag, so units that changed side still count as enemies.
	/// </summary>
	public static bool liveActualEnemies(HumanBase human)
	{
		return human.State != HumanBase.UnitState.Die && !human.isOriginalyAllied;
	}
	
	public static bool liveActualFootmanEnemies(HumanBase human)
	{
		return human.State != HumanBase.UnitState.Die && !human.isOriginalyAllied && !human.isFlying;
	}
	
	public static bool fightingHumans(HumanBase human)
	{
		return human.State == HumanBase.UnitState.Fight;
	}
	
	public static bool onlyAlied(HumanBase human)
	{
		return human.tag == Tag.Allied;
	}
	
	public static bool liveAllies(HumanBase human)
	{
		return human.State != HumanBase.UnitState.Die && human.tag == Tag.Allied;
	}
	
	public static bool allUnits(HumanBase human)
	{
		return true;
	}
	
	public static bool aliedAndEnemies(HumanBase human)
	{
		return human.tag == Tag.Allied || human.tag == Tag.Enemy;
	}
	
	/// <summary>
	/// Calls actionToApply on each unit inside the ellipse that passes predicate and returns those
	/// units. For example, radius 2 and perspectiveFactor 0.5 with offsets x 1 and z 0.8 give 0.25
	/// + 0.64 = 0.89, so that unit is inside. The distance handed to the action is measured on the
	/// two-dimensional projection.
	/// </summary>
	public HumanBase[] ApplyToAllInRadius(Vector3 center, float radius, Func<HumanBase, bool> predicate, Action<HumanBase, float> actionToApply)
	{
		HumanBase[] units = transform.GetComponentsInChildren<HumanBase>();
		List<HumanBase> humans = new List<HumanBase>();
		
		foreach(HumanBase unit in units)
		{		
			float xFactor = (unit.transform.position.x - center.x) / radius;
			float zFactor = (unit.transform.position.z - center.z) / (radius * GameSettings.instance.perspectiveFactor);
			
			
			if(xFactor * xFactor + zFactor * zFactor > 1) continue;
			if(!predicate(unit)) continue;
			
			actionToApply(unit, (Utils.To2D(unit.transform.position) - Utils.To2D(center)).magnitude);
			humans.Add(unit);
		}
		
		return humans.ToArray();
	}
	
	public HumanBase GetNearestInRadius(Vector3 center, float radius, Func<HumanBase, bool> predicate, HumanBase[] exceptHuman = null)
	{
		HumanBase nearestHuman = null;
		float? minDistance = null;
		
		
		HumanBase[] units = transform.GetComponentsInChildren<HumanBase>();
		{		
			foreach(HumanBase target in units)
			{
				
				float xFactor = (target.transform.position.x - center.x) / radius;
				float zFactor = (target.transform.position.z - center.z) / (radius * GameSettings.instance.perspectiveFactor);
				
				if(xFactor * xFactor + zFactor * zFactor > 1) continue;
				if(!predicate(target)) continue;
				
				if(exceptHuman != null && Array.Exists(exceptHuman, x=> x == target)) continue;
									
				// Nearest is judged by full 3D distance, and ties keep the first unit found; the
				// result is null when no unit qualifies.
				float targetDistance = (target.transform.position - center).magnitude;				
                if (minDistance == null)
                {
                    nearestHuman = target;
                    minDistance = targetDistance; 
                }
                else if (minDistance != null && targetDistance < minDistance)
                {
                    nearestHuman = target;
                    minDistance = targetDistance;
                }
				                
			}
		}
		
		
		return nearestHuman;
	}
	
	public HumanBase[] GetUnits(Predicate<HumanBase> predicate)
	{
		HumanBase[] humans = transform.GetComponentsInChildren<HumanBase>();
		return Array.FindAll(humans, predicate);
	}
	
	
	
	public void teleportUnit(HumanBase human, float distance)
	{
		// A unit still being born is forced into WaitingForOpponent so the teleport can proceed.
		if(human.State == HumanBase.UnitState.Born)
		{
			human.changeState(HumanBase.UnitState.WaitingForOpponent, true);
		}
		
		AudioManager.instance.playSound("abilitiesSFX/TeleportEffect", human.gameObject);
		// After the fade-out, iTween calls setNewPathToEnemy on this layer, passing the unit and
		// distance bundled together.
		iTween.ValueTo(human.gameObject, iTween.Hash(
                          "from", 1.0f, 
                          "to", 0.0f,
                          "time", teleportFadeDuration, 
                          "easetype", "linear",
                          "onupdate", "setAlpha",
                          "oncomplete", "setNewPathToEnemy",
                          "oncompletetarget", gameObject,
                          "oncompleteparams", new TeleportParameters(human, distance)                                          
             ));		
	}
	
	
	/// <summary>
	/// Bundles the unit and distance into the single object that iTween's oncompleteparams can
	/// carry.
	/// </summary>
	protected class TeleportParameters
	{
		public TeleportParameters(HumanBase human, float distance)
		{
			this.human = human;
			this.distance = distance;
		}
		
		public HumanBase human
		{
			get;
			set;
		}
		
		public float distance
		{
			get;
			set;
		}
		
	}
	
	
	void setNewPathToEnemy(object parameters)
	{
		TeleportParameters mp = parameters as TeleportParameters;
		TeleportEffect te = new TeleportEffect(TeleportEffect.TeleportMode.Teleport);
		// Moves the unit by distance through TeleportEffect, then fades it back in over
		// teleportFadeDuration.
		te.teleportUnit(mp.human, mp.distance, true);
		iTween.ValueTo(mp.human.gameObject, iTween.Hash(                          
			          "from", 0.0f, 
			          "to", 1.0f,
			          "time", teleportFadeDuration, 
			          "easetype", "linear",
				      "onupdate", "setAlpha"
		));

		// The teleport effect plays only if the unit is still alive and has MobsEffects.
		if(mp.human != null && mp.human.health > 0 && mp.human.GetComponent<MobsEffects>() != null)
		{
			mp.human.GetComponent<MobsEffects>().playEffect(MobsEffects.EffectType.teleport);
		}
	}
	
	
}
