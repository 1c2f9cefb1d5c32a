/*
 * Grows the landmark with its recharge: while Cooling its uniform scale equals readyPercent, and
 * once Ready it snaps to full size. A completed, non-aborted cast plays sprite animation 0 and
 * collapses the scale to zero, so it regrows during the next cooldown.
 */
using UnityEngine;

public class Landmark_Highlands_1_3 : Landmark
{
    public override string landmarkName {get {return "Landmark_Highlands_1_3";}}
    public override bool isContinuous {get {return true;}}
    
    protected override void Update()
    {
        base.Update();
        
        var per =readyPercent;
        if (state == State.Cooling)
        {
            transform.localScale = new Vector3(per, per, per);
        }
        else if(state == State.Ready && transform.localScale != Vector3.one)
        {
            transform.localScale = Vector3.one;
        }
        
    }
    
    protected override void onLandmarkReset()
    {
        base.onLandmarkReset();
        GetComponent<PackedSprite>().DoAnim(0);
    }
    
    protected override void onAbilityStopCast(LandmarkAbility abil)
    {
        base.onAbilityStopCast(abil);
        
        // Aborted casts keep their current scale and animation.
        if(!abil.isAborted)
        {
            GetComponent<PackedSprite>().DoAnim(0);
            transform.localScale = Vector3.zero;
        }
    }
}
