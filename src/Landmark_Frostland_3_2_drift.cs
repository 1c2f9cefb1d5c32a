/*
 * Continuous landmark that adds only its name to the base Landmark behavior.
 */
using UnityEngine;

public class Landmark_Frostland_3_2_drift : Landmark
{
    public override string landmarkName {get {return "Landmark_Frostland_3_2_drift";}}
    public override bool isContinuous {get {return true;}}
    
    
}
