/*
 * Continuous landmark whose start-up only runs the base Landmark start.
 */
using UnityEngine;
                                        
public class Landmark_Jungle_5_2 : Landmark
{
    public override string landmarkName {get {return "Landmark_Jungle_5_2";}}
    public override bool isContinuous {get {return true;}}
    
    GUI_BuildMenu menu_;

    protected override void Start()
    {
        base.Start();
    }
}
