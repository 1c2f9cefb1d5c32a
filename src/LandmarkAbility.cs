/*
 * Base for landmark abilities: execute clears the abort flag, onCast and onStopCast raise the cast
 * callbacks and toggle isCast, and stop marks the ability aborted and no longer casting.
 */
using UnityEngine;
using System;

public class LandmarkAbility : MonoBehaviour
{
    [HideInInspector]
    public Landmark landmark;
    public Action<LandmarkAbility> onAbilityCast;
    public Action<LandmarkAbility> onAbilityStopCast;
    public int landmarkAbilityCost = 100;
    public bool getMenu = false;

    protected bool abort_ = false;

    virtual public bool isReady { get { return false; } }

    public bool isCast
    {
        get;
        set;
    }

    public bool isAborted
    {
        get
        {
            return abort_;
        }
    }

    protected virtual void Awake()
    {
        // Scales the cost once by a skill value and truncates; a cost of 100 with a value of 0.8
        // becomes 80.
        landmarkAbilityCost = (int)(landmarkAbilityCost * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.PlayerLandmarkprice));
    }

    protected virtual void Start() { }

    virtual public void execute()
    {
        abort_ = false;
    }

    public virtual void stop()
    {
        abort_ = true;
        isCast = false;
    }

    protected virtual void onCast()
    {
        // Listeners run before isCast is set, so they still see the old value.
        if (onAbilityCast != null)
            onAbilityCast(this);
        isCast = true;
    }

    protected virtual void onStopCast()
    {
        if (onAbilityStopCast != null)
            onAbilityStopCast(this);
        isCast = false;
    }

    public virtual void abilitySelected()
    {

    }


    class AbilitySnapshot
    {
        public float abilityCooldown { get; set; }
        public bool isCast { get; set; }
        public float delay { get; set; }
    }
}
