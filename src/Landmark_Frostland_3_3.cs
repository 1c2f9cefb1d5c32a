/*
 * Places an artillery tower on the landmark and counts casts toward an achievement. A coroutine
 * creates the tower through Placeholders shortly after Start, attaches it to the landmark and, if
 * set, aims it at defaultFirePosition. An artillery button handler waits for a single tap and aims
 * the tower at the tapped position.
 */
using UnityEngine;
using System.Collections;

public class Landmark_Frostland_3_3 : Landmark
{
    public override string landmarkName {get {return "Landmark_Frostland_3_3";}}
    public override bool isContinuous {get {return true;}}

    public GameObject towerGO;
    public UnityEngine.Transform defaultFirePosition;
    public GameObject tower{get ; set;}

    private GUI_BuildMenu menu_;
    
    private bool isCast;
    
    private bool isPointing;

    protected override void Start()
    {
        base.Start();
        StartCoroutine("createTower");
        // This assigns with = rather than +=, so the lambda replaces any handlers already on
        // onLandmarkCast.
        onLandmarkCast = (LandmarkAbility obj) =>
        {
            isCast = true;
            checkAchieve();
        };
    }

    IEnumerator createTower()
    {
        // Short waits before creating and aiming the tower; the aim uses the tower's
        // ArtilleryTower component.
        yield return new WaitForSeconds(0.01f);
        tower = Placeholders.instance.createTower(towerGO, transform.position);
        tower.transform.parent = transform;
        tower.layer = LayerMask.NameToLayer("Default");
        if (defaultFirePosition != null)
        {
            yield return new WaitForSeconds(0.01f);
            tower.GetComponent<ArtilleryTower>().setArtPoint(defaultFirePosition.position, false);
        }
    }
    
    void onArtilleryButton(GuiBuildMenuButton button)
    {
        GameSettings.instance.onTap += onTap;
        menu_.closeMenu(false);
        isPointing = true;
    }
    
    void onTap(Vector3 position)
    {
        // Unsubscribes first, so only the first tap after the button press sets the artillery
        // point.
        GameSettings.instance.onTap -= onTap;
        tower.GetComponent<ArtilleryTower>().setArtPoint(position, true);
    }
    
    void checkAchieve()
    {
        stat_CheckAchieve();
    }
    
    protected virtual void stat_CheckAchieve()
    {
        Achievements.instance.completeAchieve("PointAndCast");
    }
}
