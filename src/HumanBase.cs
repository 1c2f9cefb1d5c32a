/*
 * Drives one unit on the battlefield: it follows a queue of waypoints with a NavMeshAgent, plays a
 * directional sprite animation picked by its state, pairs up with opponents through the
 * IUnitsCommunication handshake, and takes damage reduced by resistances and buffs. Start caches
 * components through HumanBaseStart, and InitHuman then sets the first state. After that, Update
 * runs every frame: it refreshes the health bar, buffs and regeneration, casts abilities,
 * retargets at a set interval, advances the route and turns the sprite. Every state change goes
 * through changeStateInternal, which swaps the animation parameters and stops or resumes the
 * agent. Animation frames fire events that deal melee or ranged damage or trigger casts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(NavMeshAgent))]
public class HumanBase : MonoBehaviour, IUnitsCommunication
{

	/// <summary>
	/// Default length, in seconds, of FadeOut and FadeIn.
	/// </summary>
	private const float fadePeriod = 3f;

	/// <summary>
	/// Snapshot passed between saveState and restoreState.
	/// </summary>
	public class HumanBaseState
	{
		public int originalHealth { get; set; }
		public int health { get; set; }
		/// <summary>
		/// Holds the waypoint currently being walked to first, followed by the waypoints still
		/// queued.
		/// </summary>
		public Vector3[] route { get; set; }
		public float waypointRadius { get; set; }
		public Division parentDivision { get; set; }
	}

	[Serializable]
	public class AnimationEvent
	{
		public enum EventType
		{
			Contact,
			Cast,
			SomethingElse
		};

		public int frame;
		public EventType action;
		public eventEffect[] effects;

		/// <summary>
		/// MemberwiseClone copies frame and action, and effects is then rebuilt element by element,
		/// so the copy never shares the effects array with its template; effects must be non-null.
		/// </summary>
		public AnimationEvent deepCopy()
		{
			AnimationEvent  copy = (AnimationEvent)MemberwiseClone();
			copy.effects = effects.Select(x => x.deepCopy()).ToArray();
			return copy; 
		}
	}

	[Serializable]
	public class eventEffect
	{
		public GameObject particle;
		public eventEffectsParameters[] parameters;

		/// <summary>
		/// Shallow copy: the particle prefab and the parameters array are shared with the source.
		/// </summary>
		public eventEffect deepCopy()
		{
			return (eventEffect)MemberwiseClone();
		}
	}

	[Serializable]
	public class eventEffectsParameters
	{
		public Vector3 position;
		public Vector3 rotation;
	}

	[Serializable]
	public class AnimationParameters
	{
		public enum AnimationCycle
		{
			No,
			Repeat,
			RepeatOnlyIfNothingHasBeenScheduled
		}

		public UnitState state;
		public string animationName;
		/// <summary>
		/// Number of facing variants of the animation; RotateUnit maps an angle onto indices
		/// 1..directionsCount.
		/// </summary>
		public int directionsCount = 8;
		public bool shouldWaitBeforeChangeState;
		/// <summary>
		/// Read by AnimationComplete to decide whether the animation is replayed.
		/// </summary>
		public AnimationCycle animationCycle;
		public AnimationEvent[] animationEvents;

		/// <summary>
		/// animationEvents must be non-null; each event is deep-copied, so runtime units never
		/// share event arrays with the template.
		/// </summary>
		public AnimationParameters deepCopy()
		{
			AnimationParameters  copy = (AnimationParameters)MemberwiseClone();
			copy.animationEvents = animationEvents.Select(x => x.deepCopy()).ToArray();
			return copy;
		}

	}

	[Serializable]
	public class Resistance
	{
		public DamageType damageType;
		public float value;

		public Resistance()
		{}

		public Resistance(Resistance resistance)
		{
			this.damageType = resistance.damageType;
			this.value = resistance.value;
		}

		/// <summary>
		/// Returns a scaled copy and leaves this instance unchanged; for example, value 0.4 with
		/// multiplier 0.5 gives a new Resistance of 0.2.
		/// </summary>
		public Resistance multiply(float multiplier)
		{
			Resistance newRes = new Resistance(this);
			newRes.value *= multiplier;
			return newRes;
		}

		/// <summary>
		/// The checks run in order and each later match overwrites the key: 0.3 is first Low and
		/// then Medium, 0.6 ends as High, and 0 or a negative value stays None. The key is then
		/// localized.
		/// </summary>
		public static string convertToString(float resValue)
		{
			string mod = "[armor/None]";
			if (resValue > 0)
				mod = "[armor/Low]";
			if (resValue >= 0.25)
				mod = "[armor/Medium]";
			if (resValue >= 0.5)
				mod = "[armor/High]";
			return TheGame.localization.getLocalizedString(mod);
		}

		public override string ToString()
		{
			return convertToString(value);
		}
	}

	private class SavedAnimationState
	{
		public string name;
		public int frame;

		public SavedAnimationState(string name, int frame)
		{
			this.name = name;
			this.frame = frame;
		}
	}

	// Unit final stats
	public bool ironWill;
	/// <summary>
	/// Current hit points; Damage, kill and executeRegeneration change this value.
	/// </summary>
	public int health = 100;
	public int regeneration = 0;
	public DamageRange damage;
	public DamageType damageType;
	public DamageTypeExt damageTypeExtended;
	public float armorignore;
	public DamageRange rangedDamage;
	public DamageType rangedDamageType;
	public DamageTypeExt rangedDamageTypeExtended;
	public Resistance[] resistances;
	public float speed = 20f;
	public bool isFlying = false;
	public bool canAttackFlyings = false;
	public bool canAttackRangedTargets = false;
	public bool DestroyIfNoMoreWaypoints = true;
	/// <summary>
	/// Search radius for melee targets in updateTargeting.
	/// </summary>
	public int radius = 40;
	/// <summary>
	/// Rolled once per instance from the template's rawRangedRadius in initWithTemplate.
	/// </summary>
	protected int rangedRadius = 100;
	/// <summary>
	/// Distance from the enemy at which AttackTargetNow places the approach waypoint.
	/// </summary>
	public float fightDistance = 10f;
	public string portraitPref = null;
	public string soundFight;
	public string soundDie;
	public string soundCast;
	public float attackPriority = 0;
	/// <summary>
	/// Stays null until isAllied is first assigned; the setter uses that null to skip the change
	/// hooks during initial setup.
	/// </summary>
	private bool? isAllied_ = null;
	public DamageRange rawRangedRadius;

	// Internal stats
	private bool cannotBeTarget_ = false;
	protected Vector3 returnPoint_;
	/// <summary>
	/// While true, updateTargeting does nothing; onAlliedReachWaypoint clears it when an allied
	/// unit arrives at its post.
	/// </summary>
	protected bool dontTarget_;
	protected float targetingInterval_;
	/// <summary>
	/// Next Time.time at which updateTargeting may run.
	/// </summary>
	protected float nextTargeting_;
	private HumanBase target_ = null;
	private float nextAttackTime_ = 0;
	/// <summary>
	/// Active effects; calculatedSpeed, calculatedRegeneration and Damage derive their values from
	/// them.
	/// </summary>
	protected List<HumanEffect> buffs_ = new List<HumanEffect>();

	/// <summary>
	/// Waypoint the agent is heading to; null means Update should dequeue the next one from route_.
	/// </summary>
	protected Vector3? currentDestination_;
	/// <summary>
	/// Last waypoint enqueued, needed to measure each newly added segment.
	/// </summary>
	protected Vector3? lastDestination_;
	/// <summary>
	/// Waypoints not yet handed to the agent.
	/// </summary>
	protected Queue<Vector3> route_ = new Queue<Vector3>();

	protected NavMeshAgent navMeshAgent_;
	protected MobsEffects mobsEffects_;
	private SuperSprite sprite_;
	private float currentAngle_;
	/// <summary>
	/// 1-based facing index, appended to the animation name in PlayAnimation.
	/// </summary>
	protected int currentRotation_ = 1;
	private float currentSpeed_;
	/// <summary>
	/// Base run framerate captured at start; UpdateSpeed scales it.
	/// </summary>
	private float initialRunFps_;
	/// <summary>
	/// Base regeneration; UpdateRegeneration adds buff bonuses to it and writes the result into
	/// regeneration.
	/// </summary>
	private int currentRegeneration_;
	/// <summary>
	/// Time.time after which executeRegeneration may heal again.
	/// </summary>
	private float regenerationTime_;
	/// <summary>
	/// Maximum health; 0 means not yet captured, so HumanBaseStart copies health into it.
	/// </summary>
	protected int originalHealth_;
	/// <summary>
	/// Both totals are sums of squared segment lengths, not real distances: pathLength_ covers what
	/// remains and totalPathLength_ covers everything ever added.
	/// </summary>
	protected float pathLength_;
	protected float totalPathLength_;
	private GameObject healthBar;
	/// <summary>
	/// Set by Stop and cleared by Resume; while set, Update does not pull new waypoints.
	/// </summary>
	private bool isUnitStoped = false;
	private bool isParalyze_ = false;
	protected MobsAbilities[] abilities;
	protected UnitState state_;
	protected UnitState previosState_;
	private SavedAnimationState savedAnimationState_;

	public event Action<HumanBase, UnitState> onStateChanged;
	public event Action<HumanBase, UnitState> onBeforeStateChanged;
	public event Action<SpriteBase, int> onFrameChanged;
	public float waypointRadius { get; set; }
	public int roadId { get; set; }

	/// <summary>
	/// Overridable stat hooks; here they return the plain fields.
	/// </summary>
	public virtual int upgradedHealth
	{
		get { return health; }
	}

	public virtual int upgradedRegeneration
	{
		get { return regeneration; }
	}

	public virtual DamageRange upgradedDamage
	{
		get { return damage; }
	}

	public virtual DamageRange upgradedRangedDamage
	{
		get { return rangedDamage; }
	}

	public virtual float upgradedArmorignore
	{
		get { return armorignore; }
	}

	public virtual Resistance[] upgradedResistances
	{
		get { return resistances; }
	}

	/// <summary>
	/// This is 0 here, so criticalMultiplier is always 1 unless a subclass raises the chance.
	/// </summary>
	public virtual float criticalDamageChance
	{
		get { return 0; }
	}

	public virtual float criticalMultiplier
	{
		// Draws a new random number on every read; dealDamage reads it once per hit, giving 2 or
		// 1.
		get { return UnityEngine.Random.Range(0f, 1f) < criticalDamageChance ? 2 : 1; }
	}

	/// <summary>
	/// Copies configuration from a template. The resistances array is new, but Resistance is a
	/// class, so its elements are the same objects as the template's. rangedRadius is rolled from
	/// rawRangedRadius, so units made from one template may differ. Animation parameters are
	/// deep-copied. applyUpgrades runs last so overrides see the copied stats. Template resistances
	/// and animationParameters must be non-null.
	/// </summary>
	public virtual void initWithTemplate(HumanBase template)
	{
		this.ironWill          = template.ironWill;
		this.attackPriority    = template.attackPriority;
		this.health            = template.health;
		this.regeneration      = template.regeneration;
		this.speed             = template.speed;
		this.waypointRadius    = template.waypointRadius;
		this.damage            = template.damage;
		this.damageType        = template.damageType;
		this.damageTypeExtended = template.damageTypeExtended;
		this.rangedDamage      = template.rangedDamage;
		this.rangedDamageType  = template.rangedDamageType;
		this.rangedDamageTypeExtended  = template.rangedDamageTypeExtended;
		this.resistances       = new Resistance[template.resistances.Length];
		Array.Copy(template.resistances, this.resistances, template.resistances.Length);
		this.isFlying          = template.isFlying;
		this.canAttackFlyings  = template.canAttackFlyings;
		this.canAttackRangedTargets  = template.canAttackRangedTargets;
		this.DestroyIfNoMoreWaypoints  = template.DestroyIfNoMoreWaypoints;
		this.radius            = template.radius;
		this.rangedRadius      = (int)template.rawRangedRadius.getRandom();
		this.fightDistance     = template.fightDistance;
		this.portraitPref      = template.portraitPref;
		this.animationParameters = template.animationParameters.Select(x => x.deepCopy()).ToArray();
		this.soundFight = template.soundFight;
		this.soundDie = template.soundDie;
		this.soundCast = template.soundCast;
		applyUpgrades();
	}

	public virtual object saveState()
	{
		var data = new HumanBaseState();
		data.health          = health;
		data.originalHealth  = originalHealth_;
		// GetRouteCopy puts the in-progress waypoint first, so a restored unit heads there again.
		data.route           = GetRouteCopy().ToArray();
		data.waypointRadius  = waypointRadius;
		return data;
	}

	public virtual void restoreState(object data)
	{
		// Data of any other type is ignored without error.
		var state = data as HumanBaseState;
		if (state == null)
			return;
		originalHealth_ = state.originalHealth;
		health          = state.health;
		waypointRadius  = state.waypointRadius;
		// RestoreRoute clears the queue and re-adds every point through AddDestination, which
		// rebuilds the path-length sums.
		RestoreRoute(state.route);
	}

	public virtual void applyUpgrades()
	{}

	public bool isOriginalyAllied { get; set; }

	public bool isAllied
	{
		// Reads false until the value has been assigned.
		get { return isAllied_ == null ? false : isAllied_.Value; }
		set
		{
			// The first assignment only sets the tag; the hooks run only for later changes that
			// actually flip the side.
			bool setupComplete = isAllied_ != null;
			if (isAllied_ != null && isAllied_.Value == value)
				return;
			// OnBeforeIsAlliedChanged still sees the old side and tag; OnIsAlliedChanged runs
			// after the tag has changed. For example, a first set to true gives only the Allied
			// tag, and a later set to false calls the before hook, sets the Enemy tag, then calls
			// the after hook.
			if (setupComplete)
				OnBeforeIsAlliedChanged();
			isAllied_ = value;
			base.tag = value ? Tag.Allied : Tag.Enemy;
			if (setupComplete)
				OnIsAlliedChanged();
		}
	}

	public bool cannotBeTarget
	{
		get { return cannotBeTarget_; }
		set { cannotBeTarget_ = value; }
	}

	/// <summary>
	/// Assigned in OnIsAlliedChanged to the position where the unit became allied.
	/// </summary>
	public Vector3 returnPoint
	{
		get { return returnPoint_; }

	}

	public HumanBase target
	{
		get { return target_; }
		set { target_ = value; }
	}

	#region DAMAGE
	public DamageType lastDamageType { get; private set; }
	public DamageTypeExt lastDamageTypeExt { get; private set; }
	#endregion

	public int originalHealth
	{
		// Falls back to the current health until HumanBaseStart or restoreState has stored a
		// maximum.
		get { return originalHealth_ == 0 ? health : originalHealth_; }
	}

	public float healthInPercents
	{
		// For example, 50 health out of 200 gives 0.25.
		get { return (float)health / originalHealth; }
	}

	public bool isParalyze
	{
		get { return isParalyze_; }
		set
		{
			isParalyze_ = value;
			// Paralysis halts the agent and freezes the sprite on its frame.
			if (isParalyze_)
			{
				Stop();
				sprite.PauseAnim();
			}
			else
			{
				sprite.UnpauseAnim();
				// On release, the animation resumes from its frame, every ability's casting timer
				// restarts, an interrupted Cast goes back to the previous state, and a running
				// unit starts moving again. abilities must already be cached by HumanBaseStart.
				PlayAnimation(currentAnimationParameters_.animationName, sprite.GetCurrentAnimationFrame());
				foreach (var ability in abilities)
					ability.setCastingTimer();
				if (State == UnitState.Cast)
					changeState(previosState_, true);
				if (State == UnitState.Run)
					Resume();
			}
		}
	}

	public float sqrLengthToDestination
	{
		get
		{
			if (currentDestination_ != null)
			{
				// This is a progress measure rather than a distance: squared distance to the
				// current waypoint plus the squared segments still queued. For example, being 3,4
				// away (25) with 100 queued gives 125.
				return (this.transform.position - currentDestination_.Value).sqrMagnitude + pathLength_;
			}

			return pathLength_;
		}
	}

	public float sqrLengthToDestinationPercent
	{
		get
		{
			// When totalPathLength_ is 0 the division gives infinity or NaN, and both fail the
			// comparison below, so the result is 1.
			float value = sqrLengthToDestination / totalPathLength_;
			return (value <= 1) ? value : 1;
		}
	}

	public float calculatedSpeed
	{
		get
		{
			// Buff multipliers compound: 20 * 0.5 * 1.2 = 12.
			float speedValue = currentSpeed_;
			foreach (var buff in buffs_)
				speedValue *= buff.SpeedMultiplier;
			return speedValue;
		}
	}

	public int calculatedRegeneration
	{
		get
		{
			// Buff regeneration values are added to the base.
			int regenerationValue = currentRegeneration_;
			foreach (var buff in buffs_)
				regenerationValue += buff.Regeneration;
			return regenerationValue;
		}
	}
	
	public float currentSpeed
	{
		get { return currentSpeed_;}
		set { currentSpeed_ = value; }
	}

#region Animation

	/// <summary>
	/// Default per-state animation table. The first entry has no state and so takes the enum's
	/// first value, Run. Lookup returns the first entry with a matching state.
	/// </summary>
	public HumanBase.AnimationParameters[] animationParameters = new HumanBase.AnimationParameters[]
	{
		new AnimationParameters {animationName = "Run", directionsCount = 16},
		new AnimationParameters {state = UnitState.WaitingForOpponent, animationName = "Idle"},
		new AnimationParameters {state = UnitState.MovingToOpponent, animationName = "Run", directionsCount = 16},
		new AnimationParameters {state = UnitState.Fight, animationName = "Fight"},
		new AnimationParameters {state = UnitState.Shock, animationName = "Shock", directionsCount = 1},
		new AnimationParameters {state = UnitState.Die, animationName = "Die"},
		new AnimationParameters {state = UnitState.Born, animationName = "Born", directionsCount = 1},
		new AnimationParameters {state = UnitState.Cast, animationName = "Cast", directionsCount = 8}
	};

	public HumanBase.AnimationParameters getAnimationParametersForState(UnitState state)
	{
		for (int i = 0; i < animationParameters.Length; i++)
		{
			var item = animationParameters[i];
			if (item.state == state)
				return item;
		}
		return null;
	}

	protected HumanBase.AnimationParameters currentAnimationParameters_;

	public virtual UnitState State 
	{ 
		get { return state_; }
		set { changeState(value, true); }
	}

	public virtual void changeState(UnitState value, bool dontWait = true)
	{
		// true applies the state now; false queues the change to run when the current animation
		// completes.
		if (dontWait)
			changeStateInternal(value);
		else
			scheduleOnAnimationComplete((x) =>
			{
				changeStateInternal(value);
			});
	}

	protected void changeStateInternal(UnitState value)
	{
		// Dead units never leave Die.
		if (state_ == UnitState.Die)
		{
			Debug.Log("Are you sure you want to animate dead unit?");
			return;
		}
		// previosState_ moves only on a real change, so re-entering the same state keeps the
		// earlier previous state.
		if (value != state_)
			previosState_ = state_;
		// Order matters: the virtual hook and the before-event see the old state_, then the state
		// and its animation parameters are swapped, then OnStateChanged plays the animation and
		// moves or stops the agent before the after-event fires.
		OnBeforeStateChanged(value);

		if (onBeforeStateChanged != null)
			onBeforeStateChanged(this, value);
		state_ = value;
		currentAnimationParameters_ = getAnimationParametersForState(state_);

		OnStateChanged(state_);

		if (onStateChanged != null)
			onStateChanged(this, state_);
	}

	protected virtual void OnBeforeStateChanged(UnitState state)
	{
		// state_ is still the old state here, so leaving Cast restarts the first MobsAbilities
		// component's casting timer.
		if (state_ == UnitState.Cast)
			GetComponent<MobsAbilities>().setCastingTimer();
	}

	protected virtual void OnStateChanged(UnitState state)
	{
		// Rotation is refreshed before playing so the facing index matches the new parameters'
		// directionsCount.
		UpdateRotation();
		PlayAnimation(currentAnimationParameters_.animationName);

		// The health bar is repositioned only for units without a HellboyUnit component and only
		// when health bars are enabled.
		if (GetComponent<HellboyUnit>() == null && StatisticsController.instance.enableHealthBar )
			updateHealthbarPosition();
		// Stationary states halt the agent. Run resumes only when not paralysed, MovingToOpponent
		// always resumes, and Die also strips every buff; Shock and Born leave the agent
		// unchanged.
		switch (state)
		{
			case UnitState.WaitingForOpponent:
				Stop();
				break;
			case UnitState.Run:
				if (!isParalyze)
					Resume();
				break;
			case UnitState.MovingToOpponent:
				Resume();
				break;
			case UnitState.Fight:
				Stop();
				break;
			case UnitState.RangedAttack:
				Stop();
				break;
			case UnitState.Cast:
				Stop();
				break;
			case UnitState.Die:
				Stop();
				RemoveAllBuffs();
				break;
		}
	}

	protected void UpdateRotation(bool invalidate = false)
	{
		if (navMeshAgent_ == null)
			return;

		// Facing comes from the agent's horizontal velocity; while standing still the last angle
		// is kept so the sprite does not snap.
		Vector3 heading = To2D(navMeshAgent_.velocity);
		float angle;
		if (heading.sqrMagnitude == 0)
			angle = currentAngle_;
		else
			angle = NormalizeDegrees(Mathf.Atan2(heading.z, heading.x) * Mathf.Rad2Deg);
		RotateUnit(angle, invalidate);
	}

	public void UpdateAnimation(int frame = 0)
	{
		PlayAnimation(currentAnimationParameters_.animationName, frame);
	}

	public SuperSprite sprite
	{
		get
		{
			// Looked up lazily from the child named "Sprite" so the property also works before
			// HumanBaseStart.
			if (sprite_ == null)
				sprite_ = transform.FindChild("Sprite").GetComponent<SuperSprite>();
			return sprite_;
		}
	}



	public float CurrentAngle
	{
		get { return currentAngle_; }
	}

	public int CurrentRotation
	{
		get { return currentRotation_; }
	}

#endregion

	protected void HumanBaseStart()
	{
		sprite_ = transform.FindChild("Sprite").GetComponent<SuperSprite>();
		navMeshAgent_ = this.GetComponent<NavMeshAgent>();
		mobsEffects_ = this.GetComponent<MobsEffects>();

		this.currentSpeed_ = this.speed;
		// A maximum already set by restoreState is kept.
		if (originalHealth_ == 0)
			originalHealth_ = health;
		this.currentRegeneration_ = this.regeneration;

		navMeshAgent_.speed = this.speed;
		// Acceleration equal to speed lets the agent reach full speed in about one second.
		navMeshAgent_.acceleration = this.speed;
		// Requires a sprite animation whose name contains "Run"; the framerate of its first frame
		// set becomes the base for UpdateSpeed.
		initialRunFps_ = Array.Find(sprite.animations, (SuperSpriteAnim obj) => { return obj.name.Contains("Run"); }).spriteAnims[0].sprite.animations[0].framerate;
		// AnimationComplete is where queued state changes and looping are handled.
		sprite_.SetAnimCompleteDelegate(new SuperSprite.AnimCompleteDelegate(this.AnimationComplete));

		this.abilities = this.GetComponents<MobsAbilities>();
	}

	protected void Start()
	{
		targetingInterval_ = GameSettings.instance.targetingInterval;
		// Setting this to now makes the first Update run targeting immediately.
		nextTargeting_ = Time.time;
		HumanBaseStart();
	}

	protected virtual void InitHuman(UnitState initialState = UnitState.Run)
	{
		// State must be set first: it fills currentAnimationParameters_, which RotateUnit reads.
		State = initialState;
		// With 16 directions, 1 degree gives round(0.04)+1 = 1, the first facing.
		RotateUnit(1f);

		// Created only once and never for units with a HellboyUnit component.
		if (GetComponent<HellboyUnit>() == null && healthBar == null)
		{
			createHealthBar();
			updateHealthbarPosition();
		}
	}

	protected void Update()
	{
		if (GetComponent<HellboyUnit>() == null)
			updateHealthbar();

		// Expired buffs are dropped before regeneration and buff updates so they no longer count.
		RemoveExpiredBuffs();
		executeRegeneration();

		for (int i = 0; i < buffs_.Count; i++)
		{
			HumanEffect buff = buffs_[i];
			buff.Update(this);
		}

		foreach (var ability in abilities)
		{
			// Enemies cast while running, allies while idle; a ready ability that is not paralysed
			// switches to Cast.
			if ((!isAllied && State == UnitState.Run) || (isAllied && State == UnitState.WaitingForOpponent))
			{
				if (ability.timeToCast() && !isParalyze)
					changeState(UnitState.Cast, true);
			}
		}

		if (State != UnitState.Die && !isParalyze)
		{
			// Targeting is throttled to once per targetingInterval_.
			if (nextTargeting_ <= Time.time)
			{
				updateTargeting();
				nextTargeting_ = Time.time + targetingInterval_;
			}

			if(!isUnitStoped)
			{
				// Hands the next queued waypoint to the agent once the previous one has been
				// reached.
				if (currentDestination_ == null && route_.Count > 0)
				{
					currentDestination_ = GetNextDestination();
					GoToWaypoint(currentDestination_.Value);
				}

				// A moving unit with nothing left to walk to falls back to its duty behaviour.
				if ((State == UnitState.Run || State == UnitState.MovingToOpponent) && currentDestination_ == null)
					returnToDuty();
			}
		}

		if (currentDestination_ == null) return;

		if (State == UnitState.Run || State == UnitState.MovingToOpponent)
		{
			Vector3 heading = To2D(navMeshAgent_.velocity);
			float angle = Mathf.Atan2(heading.z, heading.x);
			RotateUnit(NormalizeDegrees(angle * Mathf.Rad2Deg));
		}
			

		// Arrival is tested in the XZ plane, comparing squared values to avoid a square root; a
		// radius of 5 means within 25.
		Vector3 distance = To2D(currentDestination_.Value) - To2D(transform.position);
		if (distance.sqrMagnitude < waypointRadius * waypointRadius)
		{
			// OnWaypoint runs before the destination is cleared, and route_ is already empty there
			// when this was the last waypoint.
			OnWaypoint();

			Vector3? nextDestination = PeekNextDestination();
			if (nextDestination != null && currentDestination_ != null)
			{
				// Removes the segment from this waypoint to the next, which AddDestination added
				// earlier; nothing is removed after the last waypoint.
				pathLength_ -= (nextDestination.Value - currentDestination_.Value).sqrMagnitude;
			}
			// Cleared so the next Update dequeues the following waypoint.
			currentDestination_ = null;
		}
	}

	public void FadeOut(float period = fadePeriod)
	{
		// Tweens a value from 1 to 0, calls setAlpha on each step, and sends OnFadeOut when done.
		iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", period, "easetype", "linear", "onupdate", "setAlpha", "oncomplete", "OnFadeOut"));
	}

	public void FadeIn(float period = fadePeriod)
	{
		// Starting at zero avoids a visible frame at full opacity before the tween begins.
		this.setAlpha(0);
		iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", period, "easetype", "linear", "onupdate", "setAlpha"));
	}

	public virtual void setAlpha(float newAlpha)
	{
		// Only the alpha channel changes; RGB is kept.
		this.applyToAllSprites((sprite) => {
			Color color = sprite.Color;
			color.a = newAlpha;
			sprite.SetColor(color);
		});			
	}

	public void applyToAllSprites(Action<PackedSprite> method)
	{
		// Includes this object's own sprites as well as every descendant's.
		var spriteList = this.transform.GetComponentsInChildren<PackedSprite>();
		for (int i = 0; i < spriteList.Length; i++)
		   method(spriteList[i]);
	}


	public virtual void Stop()
	{
		if (!GetComponent<NavMeshAgent>().enabled)
		{
			Debug.Log("Error!");
		}
		GetComponent<NavMeshAgent>().Stop(true);
		// Also stops Update from pulling new waypoints until Resume.
		isUnitStoped = true;
	}

	public virtual void Resume()
	{
		if (!GetComponent<NavMeshAgent>().enabled)
		{
			Debug.Log("Error!");
		}
		navMeshAgent_.Resume();
		// Rotation updates are turned back on along with movement.
		navMeshAgent_.updateRotation = true;
		isUnitStoped = false;
	}

	private Vector3 GetNextDestination() 
	{
		// Returns the zero vector on an empty queue; Update calls this only when the queue is not
		// empty.
		if (route_.Count == 0)
			return default(Vector3);
		return route_.Dequeue();
	}

	private Vector3? PeekNextDestination()
	{
		if (route_.Count == 0)
			return null;
		return route_.Peek();
	}

	public void AddDestination(Vector3 waypoint)
	{
		// Segments are counted only while earlier waypoints are still queued. For example, adding
		// (0,0,0) then (3,0,4) adds 25 to both totals, while the first waypoint adds nothing.
		if (route_.Count > 0)
		{
			pathLength_ += (waypoint - lastDestination_.Value).sqrMagnitude;
			totalPathLength_ += (waypoint - lastDestination_.Value).sqrMagnitude;
		}

		lastDestination_ = waypoint;

		route_.Enqueue(waypoint);
	}

	public void ResetDestination()
	{
		// Path-length totals are left as they are.
		lastDestination_ = null;
		currentDestination_ = null;
		route_.Clear();
	}

	public Queue<Vector3> GetRouteCopy()
	{
		Queue<Vector3> copy = new Queue<Vector3>();
		// The in-progress waypoint comes first, so the copy is the full remaining route.
		if (currentDestination_ != null)
			copy.Enqueue(currentDestination_.Value);
		foreach (var waypoint in route_)
			copy.Enqueue(waypoint);
		return copy;
	}

	public void RestoreRoute(Vector3[] route)
	{
		ResetDestination();
		foreach (var waypoint in route)
			AddDestination(waypoint);
	}

	public static Vector3 To2D(Vector3 vector)
	{
		// Drops height so angles and distances are computed on the ground plane.
		return new Vector3(vector.x, 0, vector.z);
	}

	private static float NormalizeDegrees(float degrees)
	{
		// C# % keeps the sign, so -90 stays -90 and becomes 270 below; 450 becomes 90.
		degrees %= 360f;
		if (degrees < 0)
			degrees += 360f;
		return degrees;
	}

	public void LookAt(Vector3 target)
	{
		Vector3 heading = To2D(target - transform.position);
		float angle = Mathf.Atan2(heading.z, heading.x);
		RotateUnit(NormalizeDegrees(angle * Mathf.Rad2Deg));
	}

	protected void RotateUnit(float degrees, bool invalidate = false)
	{
		currentAngle_ = degrees;
		// Maps the angle to the nearest facing slot; a full turn rounds up to count+1 and wraps to
		// 1. With 8 directions, 90 gives 2+1 = 3 and 350 gives 8+1 = 9, which becomes 1.
		int rotation = Mathf.RoundToInt(degrees / 360 * currentAnimationParameters_.directionsCount) + 1;
		if (rotation > currentAnimationParameters_.directionsCount)
			rotation = 1;
		// The animation is replayed from its current frame only when the facing changes or a
		// refresh is forced, so turning does not restart it.
		if (currentRotation_ != rotation || invalidate)
		{
			currentRotation_ = rotation;
			var animation = sprite.GetCurAnim();
			PlayAnimation(currentAnimationParameters_.animationName, animation != null ? sprite.GetCurrentAnimationFrame() : 0);
		}
	}
	
	public virtual void PlayAnimation(string state, int frame = 0)
	{
		// Tries the directional clip, for example "Run_3", and falls back to the plain name for
		// single-direction animations.
		SuperSpriteAnim anim = sprite.GetAnim(state + "_" + currentRotation_);
		if (anim == null)
			anim = sprite.GetAnim(state);
		SuperSpriteAnim prevAnim = sprite.GetCurAnim();
		// The frame delegate moves from the old clip to the new one so only the playing clip fires
		// animation events.
		if (prevAnim != null)
			prevAnim.SetAnimFrameDelegate(null);
		anim.SetAnimFrameDelegate(spriteAnimFrameDelegate);
		// While paralysed, only the Die animation actually plays.
		if (!isParalyze || State == UnitState.Die)
			sprite.PlayAnim(anim, frame);
	}

	private void spriteAnimFrameDelegate(SpriteBase sprite, int frame)
	{
		if (onFrameChanged != null)
			onFrameChanged(sprite, frame);
		// Every event registered for this exact frame fires, in table order.
		foreach (var animationEvent in currentAnimationParameters_.animationEvents)
		{
			if (animationEvent.frame == frame)
				onAnimationEvent(animationEvent);
		}
	}

	protected Queue<Action<SuperSprite>> onAnimationCompleteScheduledActions_ = new Queue<Action<SuperSprite>>();
	protected virtual void AnimationComplete(SuperSprite sprite)
	{
		// The count is taken before draining so the repeat rule knows whether anything had been
		// scheduled.
		int hasScheduledActions = onAnimationCompleteScheduledActions_.Count;
		// Runs in FIFO order; actions queued during the loop also run in this same pass.
		while (onAnimationCompleteScheduledActions_.Count > 0)
		{
			var action = onAnimationCompleteScheduledActions_.Dequeue();
			action(sprite);
		}

		var cycle = currentAnimationParameters_.animationCycle;
		// Repeat always replays. RepeatOnlyIfNothingHasBeenScheduled replays only when no queued
		// action ran, because a queued state change has already started its own animation.
		if (cycle == AnimationParameters.AnimationCycle.Repeat || (cycle == AnimationParameters.AnimationCycle.RepeatOnlyIfNothingHasBeenScheduled && hasScheduledActions == 0))
			PlayAnimation(currentAnimationParameters_.animationName);

		// Shock and Cast are one-shot: Shock returns to the previous state and Cast returns to
		// Run.
		if (state_ == UnitState.Shock)
			State = previosState_;
		else if (state_ == UnitState.Cast)
			State = UnitState.Run;
	}

	protected void scheduleOnAnimationComplete(Action<SuperSprite> action)
	{
		onAnimationCompleteScheduledActions_.Enqueue(action);

	}
	protected void clearScheduledActions()
	{
		onAnimationCompleteScheduledActions_.Clear();
	}

	protected virtual void onAnimationEvent(AnimationEvent animationEvent)
	{
		switch (animationEvent.action)
		{
			case AnimationEvent.EventType.Contact:
				dealDamage();
				// The fight sound plays only when Utils.executeRandomAction(66) allows it.
				if (soundFight != null && Utils.executeRandomAction(66))
					playSound(soundFight);
				break;
			case AnimationEvent.EventType.Cast:
				executeCast();
				if (soundCast != null)
					playSound(soundCast);
				break;
			default:

				break;
		}

		foreach (eventEffect effect in animationEvent.effects)
		{
			// Particle offsets are indexed by facing; a direction with no parameter entry spawns
			// nothing.
			if (CurrentRotation - 1 < effect.parameters.Length && CurrentRotation - 1 >= 0)
			{
				GameObject effectPartcile = Instantiate(effect.particle) as GameObject;
				effectPartcile.transform.position = gameObject.transform.position + effect.parameters[CurrentRotation - 1].position;
			}
		}
	}

	public virtual void Hello(IUnitsCommunication sender)
	{
		// Called by an opponent's SayHello to register it here.
		opponents_.Add(sender);
	}

	public virtual void Bye(IUnitsCommunication sender)
	{
		// The target is dropped when the departing unit was the one being attacked.
		if (target == sender)
		{
			target = null;
		}
		opponents_.Remove(sender);
	}

	public virtual void LetsFight(IUnitsCommunication sender)
	{
		// The sender becomes the current target.
		target = sender.GetGameObject().GetComponent<HumanBase>();
	}

	public virtual void Fight(IUnitsCommunication sender)
	{
		// Turns toward the sender only when first entering Fight.
		if (State != UnitState.Fight)
		{
			State = UnitState.Fight;
			LookAt(sender.GetGameObject().transform.position);
		}
	}

	public bool isHuman()
	{
		return true;
	}

	public GameObject GetGameObject()
	{
		// Unity overloads == so a destroyed component compares equal to null; destroyed units
		// return null here.
		if (this == null) 
		{
			return null;
		}
		return gameObject;
	}

	protected List<IUnitsCommunication> opponents_ = new List<IUnitsCommunication>();
	/// <summary>
	/// SayBye and SayHello update both units' opponent lists.
	/// </summary>
	public void SayBye(HumanBase opponent)
	{
		opponents_.Remove(opponent);
		opponent.Bye(this);
	}

	public void SayHello(HumanBase opponent)
	{
		opponent.Hello(this);
		opponents_.Add(opponent);
	}

	public void SayByeToOpponents()
	{
		// Notifies every opponent and then empties the list.
		foreach (var item in opponents_)
		{
			item.Bye(this);
		}
		opponents_.Clear();
	}

	public void SayByeToHumans()
	{
		// Removals are collected first because the list cannot change while foreach walks it.
		List<IUnitsCommunication> copyOfOpponents_ = new List<IUnitsCommunication>();
		foreach (var item in opponents_)
		{
			if (item.isHuman())
			{
				item.Bye(this);
				copyOfOpponents_.Add(item);
			}
		}

		foreach (var item in copyOfOpponents_)
		{
			opponents_.Remove(item);
		}
	}


	protected void GoToWaypoint(Vector3 waypoint)
	{
		navMeshAgent_.SetDestination(waypoint);
	}

	protected virtual void OnDestinationReached()
	{
	
	}

	protected virtual void OnWaypoint()
	{
		// An empty queue on arrival means this was the final waypoint.
		if (route_.Count == 0)
			OnNoMoreWaypoints();

		if (isAllied)
			onAlliedReachWaypoint();
	}

	protected virtual void OnNoMoreWaypoints()
	{
		// With the flag off, the unit simply stays where it arrived.
		if (DestroyIfNoMoreWaypoints)
			DestroyUnit();
	}

	public virtual void DestroyUnit()
	{
		UnitsLayer.instance.DestroyUnit(this);
	}

	private void OnDestroy()
	{
		if (healthBar != null)
		{
			// The health bar is a separate object created by createHealthBar, so it is removed
			// together with the unit.
			Destroy(healthBar);
		}
	}

	// Buffs holders
	public void AddBuff(HumanEffect buff)
	{
		// The same effect can be added more than once; speed and regeneration are recomputed after
		// onApply.
		buffs_.Add(buff);
		buff.onApply(this);

		OnBuffAdded(buff);
	}

	public void RemoveBuff(HumanEffect buff)
	{
		buffs_.Remove(buff);
		// onRemove runs after the effect has left the list, and the stats are recomputed
		// afterwards.
		buff.onRemove(this);

		OnBuffRemoved(buff);
	}

	public void RemoveAllBuffs()
	{
		// Iterates backwards so removals do not shift entries not yet visited.
		for (int i = buffs_.Count - 1; i >= 0; i--)
		{
			RemoveBuff(buffs_[i]);
		}
	}

	public void RemoveBuffByType(HumanEffect.EffectType type)
	{
		// Removes only the first effect of the given type.
		for (int i = 0; i < buffs_.Count; i++)
		{
			if (buffs_[i].Type == type)
			{
				RemoveBuff(buffs_[i]);
				break;
			}			
		}
	}

	public void RemoveExpiredBuffs()
	{
		for (int i = 0; i < buffs_.Count; i++)
		{
			// An ExpireTime of 0 marks an effect that never expires.
			if (buffs_[i].ExpireTime != 0 && buffs_[i].ExpireTime < Time.time)
				RemoveBuff(buffs_[i]);
		}
	}

	public bool ContainsBuff(HumanEffect.EffectType type)
	{
		foreach (var buff in buffs_)
		{
			if (buff.Type == type)
				return true;
		}

		return false;
	}

	public bool ContainsBuff(HumanEffect effect)
	{
		foreach (var buff in buffs_)
		{
			// Compares with ==, so this matches the same instance rather than an effect of the
			// same type.
			if (buff == effect)
				return true;
		}

		return false;
	}

	public float TotalResistance(DamageType damageType)
	{
		// Sums every entry of the type, so two Physical entries of 0.2 and 0.3 give 0.5, and no
		// entries give 0.
		return resistances.Where(x => x.damageType == damageType).Aggregate(0f, (float a, Resistance b) => { return a + b.value; });
	}

	// Specific actions

	#region DAMAGE

	public virtual void dealDamage()
	{
		// With no target, the attack is abandoned and the previous state resumes after the
		// animation.
		if (target != null)
		{
			if (State == UnitState.RangedAttack)
			{
				// Ranged hits pass a null sender, so the victim does not learn who hit it.
				target.Damage(null, (int)(upgradedRangedDamage * criticalMultiplier), rangedDamageType, rangedDamageTypeExtended, upgradedArmorignore);
				// After a shot, an idle shooter goes back to Run rather than idling; the change
				// waits for the animation to end, and the target is dropped so the next shot
				// re-targets.
				changeState(previosState_ == UnitState.WaitingForOpponent ? UnitState.Run : previosState_, false);
				target = null;
			} else
				target.Damage(this, (int)(upgradedDamage * criticalMultiplier), damageType, damageTypeExtended, upgradedArmorignore);
		}
		else
		{
			changeState(previosState_, false);
		}
	}

	#endregion

	public virtual void executeCast()
	{
		// The facing index is passed so the cast can be directed.
		GetComponent<MobsAbilities>().castNow(CurrentRotation);
	}

	// Returns remaining hp
	public virtual int Damage(HumanBase sender, int amount, DamageType damageType = DamageType.Unresistable, DamageTypeExt damageTypeExt = DamageTypeExt.Default, float armorreduce = 0, bool isBlooded = true)
	{
		// Dead units ignore further hits and report 0.
		if (health == 0)
			return health;
		
		// Own and buff resistances are summed and capped at 1. armorreduce scales armor down: 100
		// damage with armor 0.6 and armorreduce 0.5 gives 100 * (1 - 0.3) = 70, truncated to int.
		float armor = TotalResistance(damageType) + buffs_.Aggregate(0f, (float a, HumanEffect b) => { return a + b.TotalResistance(damageType); });
		if (armor > 1)
			armor = 1;
		amount = (int)(amount * (1 - (armor * (1 - armorreduce))));

		// A hit equal to or above remaining health is lethal and sets health to 0 without the hit
		// effect.
		if (health > amount)
		{
			health -= amount;
			if (isBlooded)
			{
				if (mobsEffects_ != null)
					mobsEffects_.playEffect(MobsEffects.EffectType.hit);
				if (!isFlying && GameSettings.instance.enableBlood)
				{
					Decals decal = GetComponent<Decals>();
					if (decal)
					{
						// A blood decal is drawn only for a single hit larger than a third of
						// maximum health.
						float percentOfHealth = ((float)amount * 1) / ((float)originalHealth_ * 1);
						if (percentOfHealth > 0.33f)
							decal.createDecal(percentOfHealth);
					}
				}
			}
		}
		else
			health = 0;
		// Recorded on every hit that reaches this point, lethal or not.
		lastDamageType = damageType;
		lastDamageTypeExt = damageTypeExt;
		if (health == 0)
		{
			if (mobsEffects_ != null)
				mobsEffects_.playEffect(MobsEffects.EffectType.die);
			if (!isFlying && GameSettings.instance.enableBlood)
			{
				Decals decal = GetComponent<Decals>();
				if (decal)
					decal.createDecal(1f);
			}
			if (soundDie != null && Utils.executeRandomAction(25))
				playSound(soundDie);

			// Applies only to exact EnemyBase instances killed by a unit with a HellboyUnit
			// component. For example, reward 10 with skill value 1.5 gives a bonus of 5.
			if (GetType() == typeof(EnemyBase) && sender != null && sender.GetComponent<HellboyUnit>() != null)
			{
				(this as EnemyBase).rewardBonus = (int)((this as EnemyBase).reward * (SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.HellboyGold) - 1));
			}

			// Opponents are released before OnDie so none keeps the dying unit as its target.
			SayByeToOpponents();
			OnDie();
		}
		return health;		
	}

	public virtual void kill(bool isBlooded = true)
	{
		// Already dead units are ignored.
		if (health == 0)
			return;
		health = 0;
		if (isBlooded)
		{
			if (mobsEffects_ != null)
				mobsEffects_.playEffect(MobsEffects.EffectType.hit);
			if (!isFlying && GameSettings.instance.enableBlood)
			{
				Decals decal = GetComponent<Decals>();
				if (decal)
					decal.createDecal(1f);
			}
		}
		if (mobsEffects_ != null)
			mobsEffects_.playEffect(MobsEffects.EffectType.die);
		if (soundDie != null && Utils.executeRandomAction(25))
			playSound(soundDie);
		SayByeToOpponents();
		OnDie();
	}

	public void executeRegeneration()
	{
		// Heals at most once per second and never revives a unit at 0 health.
		if (regeneration > 0 && regenerationTime_ < Time.time && health >= 1)
		{
			// Healing is clamped to the maximum: 95 + 10 with a maximum of 100 gives 100.
			if (health + regeneration <= originalHealth_)
				health += regeneration;
			else if (health + regeneration > originalHealth_)
				health = originalHealth_;
			regenerationTime_ = Time.time + 1;
		}
	}

	protected virtual void OnBuffAdded(HumanEffect buff)
	{
		UpdateSpeed();
		UpdateRegeneration();
	}

	protected virtual void OnBuffRemoved(HumanEffect buff)
	{
		UpdateSpeed();
		UpdateRegeneration();
	}

	protected virtual void UpdateSpeed()
	{
		// Updating NavMeshAgent speed
		float newSpeed = calculatedSpeed;
		// Applied immediately to the agent that moves the unit.
		GetComponent<NavMeshAgent>().speed = newSpeed;
		// Animation speed increases by 35% of running speed changes

		if (currentSpeed > 0)
		{
			// currentSpeed is the base speed. For example, base 20, new speed 10 and base 12 fps
			// give (20 - 10 * 0.35) * 12 / 20 = 9.9 fps; the guard avoids dividing by zero.
			float newFPS = (currentSpeed + (newSpeed - currentSpeed) * 0.35f) * initialRunFps_ / currentSpeed;

			// Every animation on the child "Run" sprite gets the new rate.
			PackedSprite runSprite = Utils.bindObject<PackedSprite>("Run", gameObject.transform);
			foreach (var item in runSprite.animations)
				item.framerate = newFPS;
		}

		SuperSpriteAnim curAnim = sprite.GetCurAnim();
		// A running clip is replayed from its current frame so the new framerate takes effect
		// without a jump.
		if (curAnim != null && curAnim.IsRunning && State == UnitState.Run)
		{
			sprite.GetCurAnim().Play(sprite.GetCurrentAnimationFrame());
		}
	}

	protected virtual void OnDie()
	{
		// Dying removes the unit at once unless a subclass overrides this.
		DestroyUnit();
	}

	protected virtual void UpdateRegeneration()
	{
		// There are no conditions so far, but they may appear after.
		regeneration = calculatedRegeneration;
	}

	private void createHealthBar()
	{
		var spriteRoot = sprite.CurrentSprite;
		// Spawned at the sprite, parented to the unit, and hidden until damage is taken.
		healthBar = Instantiate(Resources.Load("Healthbar"), spriteRoot.transform.position, spriteRoot.transform.rotation) as GameObject;
		healthBar.transform.parent = gameObject.transform;
		var healthBarColor = healthBar.GetComponent<UIProgressBar>().Color;
		healthBarColor.a = 0;
		healthBar.GetComponent<UIProgressBar>().SetColor(healthBarColor);
	}

	private void updateHealthbar()
	{
		// Dead units lose their bar.
		if (health <= 0)
		{
			Destroy(healthBar);
		}
		else
		{
			var spriteRoot = sprite.CurrentSprite;
			if (healthBar != null && spriteRoot != null)
			if (StatisticsController.instance.enableHealthBar)
				{
					float health_percent = ((float)health * 1) / ((float)originalHealth_ * 1);
					// Shown at half alpha only while damaged; 50 out of 100 gives a value of 0.5.
					// At full health, or when bars are disabled, it is hidden.
					if (health_percent != 1)
					{
						healthBar.GetComponent<UIProgressBar>().Value = health_percent;
						var healthBarColor = healthBar.GetComponent<UIProgressBar>().Color;
						healthBarColor.a = 0.5f;
						healthBar.GetComponent<UIProgressBar>().SetColor(healthBarColor);
					} else
					{
						healthBar.GetComponent<UIProgressBar>().Value = 1;
						var healthBarColor = healthBar.GetComponent<UIProgressBar>().Color;
						healthBarColor.a = 0f;
						healthBar.GetComponent<UIProgressBar>().SetColor(healthBarColor);
					}
				} else
				{
					var healthBarColor = healthBar.GetComponent<UIProgressBar>().Color;
					healthBarColor.a = 0f;
					healthBar.GetComponent<UIProgressBar>().SetColor(healthBarColor);
				}
		}
	}

	private void updateHealthbarPosition()
	{
		var spriteRoot = sprite.CurrentSprite;
		if (healthBar != null && spriteRoot != null)
		{
			var center = spriteRoot.GetCenterPoint();
			// Placed at a fixed height of 275 and offset on z past half the sprite's height plus
			// 2.5, so it sits just beyond the sprite.
			Vector3 fixedPosition = new Vector3(spriteRoot.transform.position.x + center.x, 275, spriteRoot.transform.position.z + center.z + spriteRoot.height / 2 + 2.5f);
			healthBar.transform.position = fixedPosition;
		}

	}

	protected virtual void OnBeforeIsAlliedChanged()
	{
		// Runs while the old side is still in effect so subclasses can keep values tied to it.
		saveSpecialParameters();
	}

	protected virtual void OnIsAlliedChanged()
	{
		// Runs with the new side already applied; an ally that just switched stands guard where it
		// is, and that spot becomes its return point.
		stopFighting(true);
		if (isAllied)
		{
			// if we stopped fighting because the enemy have lost, then here we comes to push the change of unit state
			changeState(UnitState.WaitingForOpponent);
			returnPoint_ = transform.position;
		}

		// Allied and enemy units use different arrival radii from GameSettings.
		waypointRadius = isAllied ? GameSettings.instance.alliedWaypointRadius : GameSettings.instance.waypointRadius;
	}

	protected virtual void returnToDuty()
	{
		Debug.Log("Default return to duty behavior!");
		// Subclasses replace this; the default simply idles.
		changeState(UnitState.WaitingForOpponent);
	}

	protected virtual void saveSpecialParameters()
	{}

	public void stopFighting(bool returnToDutyFlag = true)
	{
		if (isAllied)
		{
			// Allies disengage from human opponents only while fighting or approaching one.
			if (State == UnitState.Fight || State == UnitState.MovingToOpponent)
			{
				SayByeToHumans();
				target = null;
			}

			if (returnToDutyFlag)
				returnToDuty();
		} else
		{
			// Iterates backwards because each ally's stopFighting can call Bye on this unit and
			// remove entries from opponents_.
			for (int i = opponents_.Count - 1; i >= 0; i--)
			{
				var unit = opponents_[i].GetGameObject().GetComponent<AlliedUnit>();
				if (unit != null)
					unit.stopFighting();
			}
		}
	}

	protected virtual void onAlliedReachWaypoint()
	{
		switch (State)
		{
			case UnitState.Run:
				// Arriving at a post while running means standing guard, with targeting
				// re-enabled.
				State = UnitState.WaitingForOpponent;
				dontTarget_ = false;
				break;
			case UnitState.MovingToOpponent:
				// Reaching the approach point starts the fight. The target is checked again after
				// these calls, and the unit returns to duty if it is gone.
				if (target != null)
				{
					target.Fight(this);
					State = UnitState.Fight;
					if (target != null)
						LookAt(target.transform.position);
					else
					{
						Debug.Log("onAlliedReachWaypoint: target == null");
						returnToDuty();
					}
				}
				else
					returnToDuty();
				break;
		}
	}

	protected virtual void AttackTargetNow(HumanBase enemy)
	{
		target = enemy;
		// The state change and the handshake come first, and then the route is replaced by one
		// approach point.
		changeState(UnitState.MovingToOpponent);
		SayHello(target);
		target.LetsFight(this);
		ResetDestination();

		Vector3 destination = enemy.transform.position;
		int angles = 16;
		for (int i = 0; i < angles; i++)
		{
			// Integer division gives offsets 0, 0, -1, 1, -2, 2 … 7, fanning out from the line
			// between the two units; these go to Utils.pieVector with 16 slices at fightDistance.
			int angle = i / 2 * (i % 2 > 0 ? 1 : -1);
			Vector3 diff = this.transform.position - enemy.transform.position;
			Vector3 potentialDestination = Utils.pieVector(angle, angles, fightDistance, diff) + destination;
			RoadPassport road = RoadPassport.getRoad(potentialDestination);
			// The first candidate on this unit's road wins; if none qualifies, the enemy's own
			// position is used.
			if (road == null || road.roadId != roadId)
				continue;
			destination = potentialDestination;
			break;
		}
		AddDestination(destination);
	}

	protected virtual void AttackTarget(HumanBase enemy)
	{
		target = enemy;
		// The target is set at once, but a unit mid-Fight only starts the approach when its
		// current animation ends.
		if (State != UnitState.Fight)
		{
			AttackTargetNow(enemy);
		}
		else
			scheduleOnAnimationComplete((x) =>
			{
				AttackTargetNow(enemy);
			});
	}

	private bool isReadyToFight(HumanBase enemy)
	{
		// A free enemy: enemy-tagged, on the ground, on the same road, targetable, and running,
		// casting or shooting rather than engaged in melee.
		return ((enemy.State == UnitState.Run || enemy.State == UnitState.Cast || enemy.State == UnitState.RangedAttack) &&
			!enemy.isFlying && enemy.tag == Tag.Enemy && enemy.roadId == roadId && !enemy.cannotBeTarget);
	}

	private bool isFighting(HumanBase enemy)
	{
		// An enemy that is already engaged or idle on the same road, used as a fallback when no
		// free enemy is near.
		return (
			(
				enemy.State == UnitState.Fight ||
				enemy.State == UnitState.WaitingForOpponent ||
				enemy.State == UnitState.Cast ||
				enemy.State == UnitState.RangedAttack
			 ) && !enemy.isFlying && enemy.roadId == roadId && enemy.tag == Tag.Enemy
		);
	}

	protected void updateTargeting()
	{
		if (isAllied && !dontTarget_)
		{
			if (this.State == UnitState.Fight || this.State == UnitState.MovingToOpponent)
			{
				if (target != null && target.target != this)
				{
					// target is fighting with somebody else then this unit should leave target and find somebody that fights us.
					HumanBase newTarget = UnitsLayer.instance.GetNearestInRadius(transform.position, radius, isReadyToFight);
					if (newTarget != null)
					{
						SayBye(target);
						AttackTarget(newTarget);
					}
				}
			}
			else if (this.State == UnitState.WaitingForOpponent || this.State == UnitState.Run || this.State == UnitState.Cast)
			{
				if (this.target == null)
				{
					// Free enemies are preferred, and an already engaged or idle one is the
					// fallback.
					HumanBase newTarget = UnitsLayer.instance.GetNearestInRadius(transform.position, radius, isReadyToFight);

					if (newTarget != null)
						AttackTarget(newTarget);
					else
					{
						newTarget = UnitsLayer.instance.GetNearestInRadius(transform.position, radius, isFighting);
						if (newTarget != null)
							AttackTarget(newTarget);
					}

				}
			}
		}

		// Ranged targeting applies to both sides, choosing the nearest unit of the opposite side
		// within rangedRadius.
		if (canAttackRangedTargets && !dontTarget_)
		{
			if (State == UnitState.Run || State == UnitState.WaitingForOpponent)
			{
				Func<HumanBase, bool> selector;
				if (isAllied)
					selector = UnitsLayer.onlyEnemies;
				else
					selector = UnitsLayer.onlyAlied;
				HumanBase newTarget = UnitsLayer.instance.GetNearestInRadius(transform.position, rangedRadius, selector);
				if (newTarget != null)
				{
					target = newTarget;
					// The shot itself lands through dealDamage on the RangedAttack animation's
					// Contact frame.
					changeState(UnitState.RangedAttack);
					LookAt(newTarget.transform.position);
				}
			}
		}
	}

	public void playSound(string audioClip)
	{
		// The clip is played on this unit's GameObject.
		AudioManager.instance.playSound(audioClip, gameObject);
	}

	public enum DamageType
	{
		/// <summary>
		/// Resistances and buff resistances are matched against these values in Damage.
		/// </summary>
		Physical,
		Magic,
		Unresistable
	};

	public enum DamageTypeExt
	{
		Default,
		TNT,
		Magic
	};

	public enum UnitState
	{
		Run,
		WaitingForOpponent,		// idle
		MovingToOpponent,		// runs to an enemy
		Fight,
		Shock,
		Die,
		Born,
		Cast,
		RangedAttack
	};
}
