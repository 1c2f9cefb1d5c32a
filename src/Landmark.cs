/*
 * Base component for a map landmark that casts abilities held by objects in abilitiesList and then
 * cools down. State is never stored directly. It is derived each read from the last cast ability
 * and the coolingStartedAt time, and the setter works by moving that time or recasting. Start
 * wires each ability's cast and stop events. It also subscribes to WavesManager snapshots, so the
 * cooldown and active ability are saved per wave and restored on rewind. Subclasses give the name
 * that keys the snapshot, and can add their own snapshot data through the protected hooks. Update
 * drives the build menu's progress bar and the ready particle effect.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class Landmark : MonoBehaviour
{
    /// <summary>
    /// timePassed holds seconds since cooling started, not an absolute time, so a rewind can
    /// rebuild coolingStartedAt relative to the current clock.
    /// </summary>
    protected class LandmarkSnapshotBase
    {
        public float timePassed { get; set; }
        public Landmark.State state { get; set; }
        public LandmarkAbility lastSelected { get; set; }
        public object landmarkData { get; set; }
    }

    public enum State
    {
        Ready = 0,
        Casting,
        Cooling,
    }

    public System.Action<LandmarkAbility> onLandmarkCast;
    public System.Action<LandmarkAbility> onLandmarkStartCharging;
    public System.Action onLandmarkCharge;

    public float cooldown = 10.0f;
    public GameObject ReadyEffect;
    public GameObject[] abilitiesList;
    [HideInInspector]
    public float coolingStartedAt;

    public abstract string landmarkName { get; }
    public abstract bool isContinuous { get; }
    
    public virtual bool landmarkEnabled
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Casting wins whenever the last ability reports isCast. Otherwise, with cooldown 10 and
    /// coolingStartedAt 5, time 12 gives Cooling and time 15 gives Ready. A start time still in the
    /// future falls through to Ready.
    /// </summary>
    public virtual State state
    {
        get
        {
            var result = State.Ready;
            float currentTime = Time.time;
            if (lastSelected_ == null)
            {
                result = State.Ready;
            }
            else if (lastSelected_.isCast)
            {
                result = State.Casting;
            }
            else if (currentTime >= coolingStartedAt + cooldown)
            {
                result = State.Ready;
            }
            else if (currentTime >= coolingStartedAt)
            {
                result = State.Cooling;
            }

            return result;
        }
        set
        {
            switch (value)
            {
                // Backdating by exactly one cooldown makes the getter's "time >= start + cooldown"
                // test pass at once.
                case State.Ready:
                    coolingStartedAt = Time.time - cooldown;
                    break;
                case State.Cooling:
                    coolingStartedAt = Time.time;
                    break;
                // Recasts the last ability without charging its cost; does nothing if nothing was
                // ever cast.
                case State.Casting:
                    {
                        if (lastSelected_ != null)
                        {
                            castAbilityInternal(lastSelected_);
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Fraction of the cooldown elapsed. With cooldown 10 and cooling started at 5, time 8 gives
    /// 0.3. Cooling is never derived when cooldown is 0, so that case doesn't divide by zero.
    /// </summary>
    public float readyPercent
    {
        get
        {
            float result = 0.0f;

            switch (state)
            {
                case State.Casting:

                    result = 0;
                    break;
                case State.Cooling:

                    float time = Time.time;
                    result = (time - coolingStartedAt) / cooldown;
                    break;
                case State.Ready:

                    result = 1;
                    break;
                default:
                    result = 1;
                    break;
            }

            return result;
        }
    }

    protected virtual void Start()
    {
        // Each entry is expected to carry a LandmarkAbility. It is told its owner, and its cast
        // and stop events are routed to this landmark.
        foreach (var item in abilitiesList)
        {
            var script = item.GetComponent<LandmarkAbility>();
            script.landmark = this;

            script.onAbilityCast += new System.Action<LandmarkAbility>(onAbilityCast);
            script.onAbilityStopCast += new System.Action<LandmarkAbility>(onAbilityStopCast);
        }
        
        // Relies on an object named GUI_BuildMenu existing in the scene.
        buildMenu = GameObject.Find("GUI_BuildMenu").GetComponent<GUI_BuildMenu>();
        sprite = gameObject.GetComponent<PackedSprite>();

        // Puts the cooldown end at time 0, so the landmark starts Ready.
        coolingStartedAt = -cooldown;

        WavesManager.instance.onMakeSnapshot += new Action<WavesManager.WaveSnapshot>(onWaveSnapshot);
        WavesManager.instance.onRewindToSnapshot += new Action<int, WavesManager.WaveSnapshot>(onRewindToSnapshot);
    }

    protected virtual void Update()
    {
        // The bar is only fed while the build menu is open for this landmark.
        if (buildMenu.menuShown && buildMenu.menuType == GUI_BuildMenu.BuildMenuType.Landmark && buildMenu.hitObject != null && buildMenu.hitObject == transform)
        {
            if (state == State.Casting || !landmarkEnabled)
            {
                // The bar shows remaining seconds: the full cooldown while casting or disabled, 0
                // when ready, and otherwise what is left, for example 7 with 3 s elapsed of 10.
                buildMenu.setProgBarValue(cooldown);
            }
            else if (state == State.Ready)
            {
                buildMenu.setProgBarValue(0);
            }
            else
            {
                buildMenu.setProgBarValue(coolingStartedAt + cooldown - Time.time);
            }
        }

        if (this.state == State.Ready)
        {
            changeReadyEffectActive(true);
        }
        else
        {
            changeReadyEffectActive(false);
        }
    }
    
    protected virtual void onAbilityCast(LandmarkAbility abil)
    {
        if(onLandmarkCast != null)
        {
            onLandmarkCast(abil);
        }
    }
    
    /// <summary>
    /// Cooling restarts at the stop time unless the derived state is already Ready.
    /// </summary>
    protected virtual void onAbilityStopCast(LandmarkAbility abil)
    {
        if(state != Landmark.State.Ready)
        {
            coolingStartedAt = Time.time;
        }
        
        if(onLandmarkStartCharging != null)
        {
            onLandmarkStartCharging(abil);
        }
    }

    protected virtual void onLandmarkReset()
    {
    }

    public UVAnimation playAnimation(string animName)
    {
        return playAnimation(sprite, animName);
    }
    
	public UVAnimation playAnimation( PackedSprite animSprite, string animName) {
        // Null is returned when there is no sprite, the name is empty, or the sprite has no
        // animation of that name.
        if (animSprite == null || animName == String.Empty)
        {
            return null;
        }

		var animation = animSprite.GetAnim( animName);
		
		if( animation != null) {
			animSprite.DoAnim( animation );
		}
        
        return animation;
	}
    
    public void setNewFPS(float newFPS)
    {
        sprite.SetFramerate(newFPS);
    }

    protected virtual void onRewindToSnapshot(int waveIndex, LandmarkSnapshotBase snapshot)
    {
    }

    protected virtual void onWaveSnapshot(LandmarkSnapshotBase waveSnapshot)
    {
    }
    
    /// <summary>
    /// Ignores snapshots with no entry under this landmark's name, or an entry of another type.
    /// </summary>
    private void onRewindToSnapshot(int waveIndex, WavesManager.WaveSnapshot waveSnapshot)
    {
        if (!waveSnapshot.extra.ContainsKey(landmarkName))
        {
            return;
        }
        
        var extraData = waveSnapshot.extra[landmarkName] as LandmarkSnapshotBase;
        if(extraData == null)
        {
            return;
        }

        if(state == State.Casting)
        {
            stopCasting();
        }

        // For example, timePassed 3 restored at time 50 gives coolingStartedAt 47, keeping the
        // same cooldown progress.
        coolingStartedAt = Time.time - extraData.timePassed;
        lastSelected_ = extraData.lastSelected;
        onRewindToSnapshot(waveIndex, extraData);

        // A cast in progress at snapshot time is refunded and then recast through the state
        // setter, which charges nothing, so the money total is unchanged.
        if (extraData.state == Landmark.State.Casting && extraData.lastSelected != null)
        {
            GameSettings.instance.money += extraData.lastSelected.landmarkAbilityCost;
            state = State.Ready;
        }

        onLandmarkReset();
    }
    
    /// <summary>
    /// Landmarks that report the same landmarkName share one slot in the snapshot, and the later
    /// one overwrites the earlier.
    /// </summary>
    private void onWaveSnapshot(WavesManager.WaveSnapshot waveSnapshot)
    {
        var snapshot = new LandmarkSnapshotBase();
        snapshot.timePassed = Time.time - coolingStartedAt;
        snapshot.state = state;
        snapshot.lastSelected = lastSelected_;
        onWaveSnapshot(snapshot);
        waveSnapshot.extra[landmarkName] = snapshot;
    }
    
    /// <summary>
    /// Charges the cost and records spending before casting. castAbilityInternal alone never
    /// charges, which the state setter and rewind rely on.
    /// </summary>
    public void castAbility(LandmarkAbility ability, float duration = 0)
    {
        GameSettings.instance.money -= ability.landmarkAbilityCost;
        
        stat_GoldSpent(ability.landmarkAbilityCost);

        castAbilityInternal(ability, duration);
    }

    public virtual void stopCasting()
    {
        if(lastSelected_ != null)
        {
            lastSelected_.stop();
        }
    }

    protected void castAbilityInternal(LandmarkAbility ability, float duration = 0)
    {
        lastSelected_ = ability;
        
        ability.execute();

        StatisticsController.instance.addAbilityLandmarkRewindCount("Landmark", ability.landmarkAbilityCost);
    }

    /// <summary>
    /// Polls every fixed update until the current cast ends, then recasts the snapshot's ability.
    /// </summary>
    private IEnumerator executeWhenPreviousDone(LandmarkSnapshotBase snapshot)
    {
        while(state == State.Casting)
        {
            yield return new WaitForFixedUpdate();
        }

        castAbilityInternal(snapshot.lastSelected, snapshot.timePassed);
    }

    private void changeReadyEffectActive(bool isActive)
    {
        if(ReadyEffect == null)
        {
            return;
        }

        // readyEffectIsActive starts true, so the first request to show the effect does nothing
        // and only a request to hide it acts.
        if(readyEffectIsActive == isActive)
        {
            return;
        }

        // Every object under ReadyEffect is visited, so nested ParticleSystems and legacy
        // ParticleEmitters all switch together.
        Utils.applyToAllObjectsRecursively(ReadyEffect.transform, (obj) => 
        {
            var particleSys = obj.GetComponent<ParticleSystem>();
            if(particleSys != null)
            {
                if (isActive)
                {
                    particleSys.Play();
                }
                else
                {
                    particleSys.Stop();
                }    
            }

            var particleEmitter = obj.GetComponent<ParticleEmitter>();
            if(particleEmitter != null)
            {
                particleEmitter.emit = isActive;
            }
        });

        readyEffectIsActive = isActive;
    }
    
    /// <summary>
    /// Each paid cast adds its cost to the gold counter and 1 to the landmark-uses counter.
    /// </summary>
    protected virtual void stat_GoldSpent(int amount)
    {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GoldSpent, amount);
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.LandmarkUses, 1);
    }

    protected GUI_BuildMenu buildMenu;
    
    protected PackedSprite sprite;
    protected LandmarkAbility lastSelected_;

    private bool readyEffectIsActive = true;
}
