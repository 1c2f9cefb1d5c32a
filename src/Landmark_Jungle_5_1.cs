/*
 * Plays the "Strike" animation whenever an ability is cast and sets it to return to the default
 * animation when it ends.
 */
using UnityEngine;

public class Landmark_Jungle_5_1 : Landmark
{
    public override string landmarkName {get {return "Landmark_Jungle_5_1";}}
    public override bool isContinuous {get {return true;}}
    
    protected override void onAbilityCast(LandmarkAbility abil)
    {
        base.onAbilityCast(abil);
        
        var anim = this.playAnimation("Strike");
        // playAnimation's result is used without a null check, so a "Strike" animation must exist.
        anim.onAnimEnd = UVAnimation.ANIM_END_ACTION.Play_Default_Anim;
    }
    
    protected override void Update()
    {        
        base.Update();
        
        var per =readyPercent;
    }
    
    protected override void onLandmarkReset()
    {
        base.onLandmarkReset();
    }
    
    protected override void onAbilityStopCast(LandmarkAbility abil)
    {
        base.onAbilityStopCast(abil);
        
        if(!abil.isAborted)
        {
        }
    }
}
