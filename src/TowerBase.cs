/*
 * Base MonoBehaviour for towers. It holds the tower's stats, picks targets and fires in series
 * driven by sprite animation events. In the idle state, once nextFireTime_ has passed, Update
 * chooses the best enemy in range, turns toward it and switches to the attack state with a shot
 * count. Each Fire animation event then calls Fire, which resets the reload timer, moves the
 * muzzle for the current facing and asks spawnArrow for a projectile. Subclasses adjust stats
 * through the virtual upgraded* properties, which the targeting and firing code here reads in
 * place of the raw fields.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TowerBase : ObjectWithState
{
    public enum TowerType
    {
        GunTower,
        UnitsTower,
        MortarTower,
        MageTower,
        BuffTower,
        Sniper,
        Spamer,
        Grenadier,
        Shapeshifter,
        Demonessa,
        Corruption,
        FireMage,
        PoisonMage,
        IceMage,
        LightningTower,
        ArtileryTower,
        NapalmTower
    };

    public TowerType towerType;
    

    /// <summary>
    /// Each Fire sets nextFireTime_ to now plus upgradedReloadTime. A new series can therefore
    /// start only that long after the last shot of the previous one.
    /// </summary>
    public float ReloadTime = 0.2f;
    /// <summary>
    /// Shots per series; fireAnimated counts it down by one per Fire animation event.
    /// </summary>
    public int InSeriesCount = 1;
    public float InSeriesCooldown = 0.1f;

	public DamageRange Damage = new DamageRange(0,0);
	public float armorignore = 0;
    public HumanBase.DamageType damageType = HumanBase.DamageType.Physical;
    public HumanBase.DamageTypeExt damageTypeExtended = HumanBase.DamageTypeExt.Default;

    public int Cost;

    public int Range;

    public bool canAttackFlyings = false;
    public float defaultSellMultiplier = 0.5f;
    /// <summary>
    /// When set, Start skips the build sound.
    /// </summary>
    public bool quickBuild { get; set;}
    
    /// <summary>
    /// Checked in targetPredicate; when false, enemies with ironWill are never chosen.
    /// </summary>
    public bool canTargetIronWillPersones = true;

    protected float criticalDamageChance_ = 0f;

    public virtual int upgradedInSeriesCount { 
        get { 
            return InSeriesCount;
        } 
    }

    public virtual DamageRange upgradedDamage { 
        get { 
            return Damage;
        } 
    }

    public virtual float criticalDamageChance { 
        get { 
            return criticalDamageChance_;
        } 
    }

    public virtual bool oneshot { 
        get { 
            return false;
        } 
    }

    /// <summary>
    /// Rolled again on every read. It gives 2 when a random value in [0, 1] falls below
    /// criticalDamageChance, and 1 otherwise. A chance of 0.25 doubles about one read in four; a
    /// chance of 0 never doubles.
    /// </summary>
    public virtual float criticalMultiplier {
        get {
            return UnityEngine.Random.Range(0f, 1f) < criticalDamageChance ? 2.0f : 1.0f;
        }
    }

    public virtual float upgradedReloadTime { 
        get { 
            return ReloadTime;
        } 
    }

    public virtual int upgradedRange {
        get {
            return Range;
        }
    }
    
    public virtual int upgradedCost { 
        get { 
            return Cost;
        } 
    }

    /// <summary>
    /// Rounds down: upgradedCost 75 with the default multiplier 0.5 gives 37.
    /// </summary>
    public virtual int upgradedSellPrice { 
        get { 
            return Mathf.FloorToInt(upgradedCost * defaultSellMultiplier); 
        } 
    }

    public virtual float upgradedArmorIgnore { 
        get { 
            return armorignore;
        } 
    }

    /// <summary>
    /// State values passed to changeState. Update acts only in the idle state, and fireSeries
    /// switches to the attack state.
    /// </summary>
    public const int TowerState_Idle = 0;
    public const int TowerState_Attack = 1;

    public GameObject shootParticle = null;
    public GameObject hitParticle = null;

    public string buildSound = null;
	public string shootSound = null;
    public string hitSound = null;

    public MuzzlePositions muzzlePosition;

    /// <summary>
    /// Last angle in degrees given to getImageDirection; UpdateRotation redraws that same facing.
    /// </summary>
    private float currentAngle_;

    protected bool upgradesApplied_ = false;
    
    /// <summary>
    /// True only while an AsyncLoadableObject found in Start reports its materials not ready.
    /// Without that component the tower is never busy.
    /// </summary>
    public virtual bool busy {
        get {
            bool waitingForLoader = asyncLoadable_ != null ? !asyncLoadable_.materialsReady : false;
            if (waitingForLoader){                
                Debug.Log("Busy 'cause of loading!");                
            }                      
            return waitingForLoader;
        }
    }

    /// <summary>
    /// Earliest time Update may start a new series; Start sets it half a second after the tower
    /// starts.
    /// </summary>
    protected float nextFireTime_;
    /// <summary>
    /// When true, the later shots of a series keep the current target instead of searching again
    /// after each shot.
    /// </summary>
    protected bool dontLookForTheNewTarget_ = false;

    private AsyncLoadableObject asyncLoadable_;
    private HumanBase targetInternal_;
    /// <summary>
    /// Setting a non-null target also stores its position. That way targetPosition_ still holds the
    /// last known spot after target_ becomes null, and Fire can aim there.
    /// </summary>
    protected HumanBase target_{
        get {
            return targetInternal_;
        }
        set {
            targetInternal_ = value;
            if (targetInternal_ != null) {
                targetPosition_ = targetInternal_.transform.position;
            }
        }
    }

    protected Vector3 targetPosition_;
    private int projectilesToFire_;
    private SuperSprite sprite_ = null;

    /// <summary>
    /// Looks up the SuperSprite on the child named RotatableSprite on first read and caches it. If
    /// the child or component is missing, this returns null and tries again on the next read.
    /// </summary>
    public override SuperSprite sprite{
        get{
            if (sprite_ == null){
                var anim = transform.FindChild("RotatableSprite");
                if (anim != null){
                    sprite_ = anim.GetComponent<SuperSprite>();
                }
            }
            return sprite_;
        }
    }

    /// <summary>
    /// Copies stats and effects from a template tower. Its MuzzlePosition child must exist, or the
    /// GetComponent call on the null FindChild result throws.
    /// </summary>
    public void initWithTemplate(TowerBase template){
        base.initWithTemplate(template);

        canTargetIronWillPersones = template.canTargetIronWillPersones;
		towerType = template.towerType;
		// Damage is not copied directly; it goes through EasyPlay's adjustment of the template's
		// range.
		Damage = EasyPlay.instance.easyPlayDamage(template.Damage);
		damageType = template.damageType;
        damageTypeExtended = template.damageTypeExtended;
        ReloadTime = template.ReloadTime;
        InSeriesCount = template.InSeriesCount;
        InSeriesCooldown = template.InSeriesCooldown;
        Cost = template.Cost;
        Range = template.Range;
        canAttackFlyings = template.canAttackFlyings;

        shootParticle = template.shootParticle;
        hitParticle = template.hitParticle;

        buildSound = template.buildSound;
        shootSound = template.shootSound;
        hitSound = template.hitSound;

        var muzzle = transform.FindChild("MuzzlePosition").GetComponent<MuzzlePositions>();
        // Unity's bool conversion treats a missing or destroyed template component as false. The
        // muzzle positions are deep-copied only when the template has some; otherwise the child
        // keeps its own.
        if (template.muzzlePosition && template.muzzlePosition.positions.Length > 0){
            muzzle.positions = new MuzzlePositions.MuzzlePosition[template.muzzlePosition.positions.Length];
            Array.Copy(template.muzzlePosition.positions, muzzle.positions, template.muzzlePosition.positions.Length);
        }
        muzzlePosition = muzzle;
    }

	protected void Start() {

        asyncLoadable_ = GetComponent<AsyncLoadableObject>();

        Debug.Log("TowerBase::Start " + gameObject.name);

        nextFireTime_ = Time.time + 0.5f;
        base.Start();
        // The idle state is set after base.Start has run.
        changeState(TowerState_Idle, true);
        if (hasAnimatedCharacter) {
            // Animated towers start facing the spawn point of the first division of the first
            // wave, so WavesManager needs at least one wave with a division.
            var target = WavesManager.instance.waves[0].divisions[0].GetComponent<Division>().spawnPoint;
            LookAt(target.transform.position);
        }

        if (!quickBuild) {
            // The build sound plays only when Utils.executeRandomAction(95) returns true, and
            // never for quick builds.
            if (buildSound != null && Utils.executeRandomAction(95)) {
				playSound(buildSound);
            }
        }
    }

    void Update() {
        if (State == TowerState_Idle) {
            // Firing here only starts a series. The shots come later, on Fire animation events
            // handled in onAnimationEvent.
            if (Time.time > nextFireTime_ && hasAnimatedCharacter) {
                target_ = findBestTarget();
                if (target_ != null) {
                    LookAt(getTargetPosition(target_.transform.position));
                    fireSeries(upgradedInSeriesCount);
                }
            }
        }
    }
    
    /// <summary>
    /// Changes only the alpha of every PackedSprite below this object and keeps each sprite's
    /// colour.
    /// </summary>
    public virtual void setAlpha(float newAlpha) {
        PackedSprite[] sprites = transform.GetComponentsInChildren<PackedSprite>();
        foreach (var sprite in sprites) {
            var color = sprite.Color;
            color.a = newAlpha;
            sprite.SetColor(color);
        }
    }

    /// <summary>
    /// Stores the shot count and switches to attack; fireAnimated uses up the count.
    /// </summary>
    protected void fireSeries(int count) {
        projectilesToFire_ = count;
        changeState(TowerState_Attack, true);
    }

    /// <summary>
    /// Both branches aim at targetPosition_, which was stored when target_ was last set. Fire(null)
    /// reaches it through getTargetPosition. With a count of 3, events one and two replay the
    /// animation and event three returns the tower to idle.
    /// </summary>
    protected void fireAnimated() {
        if (target_ != null) {
            Fire(null);
        } else {
            Fire(targetPosition_);
        }
        projectilesToFire_--;
        if (projectilesToFire_ > 0) {
           
            // With shots left, the tower searches again and goes idle if nothing valid is in
            // range. Otherwise it replays the animation when the current one completes, so that
            // the next Fire event arrives.
            if (dontLookForTheNewTarget_ == false) {
                target_ = findBestTarget();
                if (target_ == null) {
                    changeState(TowerState_Idle, false);
                } else {
                    scheduleOnAnimationComplete(x => {
                        RepeatAnimation();
                    });
                }
            } else {
                scheduleOnAnimationComplete(x => {
                    RepeatAnimation();
                });
            }
        } else {
            changeState(TowerState_Idle, false);
        }
    }

    protected override void onAnimationEvent(AnimationEvent animationEvent) {
        // Unity's overloaded equality makes this true once the object is destroyed, so events that
        // arrive after destruction are ignored.
        if (this == null) {
            return;
        }
        switch (animationEvent.action) {
            case EventTypes.Fire:
                fireAnimated();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A given position wins; null falls back to targetPosition_.
    /// </summary>
    protected virtual Vector3 getTargetPosition(Vector3? target) {
        return target.HasValue ? target.Value : this.targetPosition_;
    }

    /// <summary>
    /// Before spawning, the muzzle moves to the entry for the current facing, since
    /// getImageDirection returns a 1-based index. With no muzzle positions it resets to the local
    /// origin with no rotation.
    /// </summary>
    protected virtual void Fire(Vector3? target = null) {
        // Uses upgradedReloadTime, so reload upgrades apply.
        nextFireTime_ = Time.time + upgradedReloadTime;
        var tr = getTargetPosition(target);
        int direction = getImageDirection(tr, muzzlePosition.positions.Length);
        muzzlePosition.transform.localPosition = muzzlePosition.positions.Length > 0 ?
                muzzlePosition.positions[direction - 1].position : Vector3.zero;
        muzzlePosition.transform.localRotation = muzzlePosition.positions.Length > 0 ?
                muzzlePosition.positions[direction - 1].rotation : Quaternion.identity;
        if (shootParticle != null) {
            var particle = UnityEngine.Object.Instantiate(shootParticle,
                    muzzlePosition.transform.position, muzzlePosition.transform.rotation) as GameObject;
            // Parenting makes the particle move and be destroyed with the tower.
            particle.transform.parent = transform;
        }
        spawnArrow(muzzlePosition.transform.position, tr);
    }

    /// <summary>
    /// The base tower spawns nothing and returns null.
    /// </summary>
    protected virtual GameObject spawnArrow(Vector3 startPosition, Vector3 targetPosition) {
        // return spawned arrow
        return null;
    }

    /// <summary>
    /// Accepts live objects tagged Enemy, flying ones only if canAttackFlyings is set, and ironWill
    /// ones only if canTargetIronWillPersones is set.
    /// </summary>
    protected bool targetPredicate(HumanBase enemy) {
        var checkResult = enemy.tag == Tag.Enemy && 
            enemy.State != HumanBase.UnitState.Die && 
            (!enemy.isFlying || canAttackFlyings) &&
            (!enemy.ironWill ||canTargetIronWillPersones);
        return checkResult;
    }

    protected HumanBase findBestTarget() {

        // Only candidates within upgradedRange that pass targetPredicate are considered.
        return TheGame.FindTheBestTarget(transform.position, upgradedRange, targetPredicate); 
    }

    public virtual void DestroyTower() {
        
    }

    /// <summary>
    /// Flattens the offset with Utils.To2D and takes its angle in the x-z plane, where 0 degrees
    /// points along +x and 90 along +z. It then normalizes the angle and rotates the sprite.
    /// </summary>
    public void LookAt(Vector3 target) {
        var direction = Utils.To2D(target - transform.position);
        var angle = Mathf.Atan2(direction.z, direction.x);
        RotateUnit(Utils.NormalizeDegrees(angle * Mathf.Rad2Deg));
    }

    public int getImageDirection(Vector3 target, int directionCount = 1) {
        var direction = Utils.To2D(target - transform.position);
        var angle = Mathf.Atan2(direction.z, direction.x);
        return getImageDirection(Utils.NormalizeDegrees(angle * Mathf.Rad2Deg), directionCount);
    }

    /// <summary>
    /// Maps an angle to a 1-based direction by rounding to the nearest of dirCount equal sectors,
    /// so direction 1 is centred on 0 degrees and rounding up past dirCount wraps to 1. With 8
    /// directions, 100 degrees gives round(2.22)+1 = 3, and 350 degrees gives round(7.78)+1 = 9,
    /// which wraps to 1.
    /// </summary>
    protected int getImageDirection(float degrees, int dirCount) {
        currentAngle_ = degrees;
        var direction = Mathf.RoundToInt(degrees / 360f * dirCount) + 1;
        if (direction > dirCount) {
            direction = 1;
        }
        return direction;
    }

	protected override void UpdateRotation(bool invalidate = false) {
        RotateUnit(currentAngle_, invalidate);
    }

    /// <summary>
    /// Replays the animation only when the facing index changes or invalidate is set. A facing
    /// change resumes at the current frame so the animation does not restart, while invalidate or
    /// no current animation starts at frame 0.
    /// </summary>
    protected void RotateUnit(float degrees, bool invalidate = false) {        
        var direction = getImageDirection(degrees, currentAnimationParameters_.directionsCount);
        
        if ((currentRotation_ != direction) || invalidate) {
            currentRotation_ = direction;
			var currentAnimation = sprite.GetCurAnim();
			PlayAnimation(currentAnimationParameters_.animationName, currentAnimation != null && !invalidate ? sprite.GetCurrentAnimationFrame() : 0);
        }
    }
    
    /// <summary>
    /// The base tower shares nothing and returns null; setSharedData below ignores its input.
    /// </summary>
    public virtual Dictionary<string, System.Object> getSharedData() {
        return null;
    }

    public virtual void setSharedData(Dictionary<string, System.Object> sharedData) {
        
    }

	/// <summary>
	/// Destroying the GameObject runs DestroyTower, which subclasses override for their own
	/// cleanup.
	/// </summary>
	void OnDestroy()
	{
        DestroyTower();
	}

    /// <summary>
    /// Draws an editor cross with arms of upgradedRange along x and upgradedRange ×
    /// perspectiveFactor along z: range 100 with factor 0.5 gives arms of 100 and 50.
    /// </summary>
    void OnDrawGizmos() {
        if (GameSettings.instance != null) {
            Gizmos.color = new Color(1f, 0f, 0f, 0.5f); 
            Vector2 thisRange = new Vector2(upgradedRange, upgradedRange * GameSettings.instance.perspectiveFactor);
            Gizmos.DrawLine(transform.position - new Vector3(thisRange.x, 0, 0), transform.position + new Vector3(thisRange.x, 0, 0));
            Gizmos.DrawLine(transform.position - new Vector3(0, 0, thisRange.y), transform.position + new Vector3(0, 0, thisRange.y));

        } else {
            Debug.Log("There is no GameSettings in Scene!");
        }
    }

    /// <summary>
    /// Skipped once the tower is destroyed, using Unity's null check on this.
    /// </summary>
    public void playSound(string audioClip) {
        if (this != null) {
            AudioManager.instance.playSound(audioClip, gameObject);
        }
    }
}
