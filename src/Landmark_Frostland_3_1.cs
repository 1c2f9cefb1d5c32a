/*
 * Freezes a river when the landmark casts and thaws it when charging starts. Casting plays a
 * sound, spawns an ice effect at the landmark's origin and has iTween fade frozenLayer's alpha
 * from 0 to 1 over one second. Charging plays the thaw sound and runs the reverse fade. A rewind
 * drops the alpha straight to 0.
 */
using UnityEngine;

public class Landmark_Frostland_3_1 : Landmark
{
    public GameObject landmarkEffect;
    public GameObject frozenLayer;
    
    public override string landmarkName {get {return "Landmark_Frostland_3_1";}}
    public override bool isContinuous {get {return true;}}
    
    protected override void Start()
    {
        base.Start();
        
        onLandmarkCast += (LandmarkAbility x)=>
        {
            AudioManager.instance.playSound("landmarksSFX/RiverFreezing", gameObject, false, false);
            if(landmarkEffect != null)
            {
                GameObject ice = Instantiate(landmarkEffect) as GameObject;
                ice.transform.parent = this.transform;
                ice.transform.localPosition = new Vector3(0,0,0);
            }
            if(frozenLayer != null)
            {
                // iTween calls setAlpha by name on this object with each interpolated value.
                iTween.ValueTo(gameObject, iTween.Hash(
                    "from", 0.0f,
                    "to", 1.0f,
                    "time", 1f,
                    "easetype", "linear",
                    "onupdate", "setAlpha"
                    ));
            }     
        };
        
        onLandmarkStartCharging += (LandmarkAbility x)=>
        {
            AudioManager.instance.playSound("landmarksSFX/RiverUnfreezing", gameObject, false, false);
            // This fade runs even without a frozenLayer; setAlpha then returns early on each
            // update.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", 1f,
                "easetype", "linear",
                "onupdate", "setAlpha"
                ));
        };
    }

    void setAlpha(float newalpha)
    {
        if(frozenLayer == null)
            return;
        // Color is a struct, so the copy has to be written back to the material for the change to
        // take effect.
        Color color = frozenLayer.gameObject.renderer.material.color;
        color.a = newalpha;
        frozenLayer.gameObject.renderer.material.color = color;
    }

    protected override void onRewindToSnapshot(int waveIndex, Landmark.LandmarkSnapshotBase snapshot)
    {
        base.onRewindToSnapshot(waveIndex, snapshot);
        setAlpha(0);
    }
}
