/*
 * Speeds up an altar's sprite animation while an ability is active and tracks which abilities have
 * been cast. On cast it reads the first animation's framerate and has iTween ramp to maxFPS over
 * changeFPSTime. When charging starts it ramps back to the stored rate. Each distinct ability is
 * recorded once, and an achievement completes when their number reaches abilitiesList.Length.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Landmark_Highlands_1_4 : Landmark
{
    public override string landmarkName {get {return "Landmark_Highlands_1_4";}}
    public override bool isContinuous {get {return true;}}

    public float maxFPS = 40.0f;
    public float changeFPSTime = 1.5f;

    private float currentFPS = 20.0f;
    private List<LandmarkAbility> castedAbil = new List<LandmarkAbility>();
    
    protected override void Start()
    {
        base.Start();
        AudioManager.instance.playSound("landmarksSFX/AltarIdle", gameObject, true, false);
        onLandmarkCast += onCast;
        onLandmarkStartCharging += onStopCast;
    }
    
    public void changeFPS(float FPSFrom, float FPSTo)
    {
        // iTween sends each interpolated value to setNewFPS on this object, by name.
        iTween.ValueTo(gameObject, iTween.Hash(
        "from", FPSFrom,
        "to", FPSTo,
        "time", changeFPSTime,
        "easetype", "linear",
        "onupdate", "setNewFPS"
        ));
    }
    
    void onCast(LandmarkAbility abil)
    {
        currentFPS = gameObject.GetComponent<PackedSprite>().animations[0].framerate;
        changeFPS(currentFPS, maxFPS);
        
        // The achievement check runs only when an ability is cast for the first time.
        if (!castedAbil.Contains(abil))
        {
            castedAbil.Add(abil);
            
            if (castedAbil.Count >= abilitiesList.Length)
            {
                stat_CastBothAbility();
            }
        }
    }
    
    void onStopCast(LandmarkAbility abil)
    {
        changeFPS(maxFPS, currentFPS);
    }
    
    protected virtual void stat_CastBothAbility()
    {
        Achievements.instance.completeAchieve("CastAltarAbilities");
    }
}
