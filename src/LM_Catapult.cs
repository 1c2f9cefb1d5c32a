/*
 * Lets the player aim a landmark tower's artillery at a tapped road point. abilitySelected hooks a
 * single tap and shows the tower's range. onTap then casts through the landmark and fires
 * shotCount shots, shotDelay seconds apart.
 */
using UnityEngine;
using System.Collections;

public class LM_Catapult : LandmarkAbility {
	public float shotsRadius 	= 0f;
	public int shotCount 		= 3;
	public float shotDelay 		= 1f;
	
	/// <summary>
	/// Static, so setStopShoot stops the volleys of every instance. The flag is checked only after
	/// each wait, so the first shot always fires.
	/// </summary>
	private static bool stopShoot = false;
	
	public override bool isReady {
		get { return true; }
	}
	
	public override void abilitySelected(){
		base.abilitySelected();
		GameSettings.instance.onTap += onTap;
		GUI_BuildMenu.instance.CaptureMenu();
		GUI_BuildMenu.instance.closeMenu(false);
		// The landmark must be a Landmark_Frostland_3_3, or this cast throws.
		GUI_BuildMenu.instance.createRange(((Landmark_Frostland_3_3)landmark).tower);	
	}
	
	public override void execute() {		
		onCast();
		onStopCast();
	}
	
	private void onTap(Vector3 position) {
		// Unsubscribed at once, so only the first tap counts; a tap off the road only closes the
		// menu.
		GameSettings.instance.onTap -= onTap;
		position.y = this.transform.position.y+5f;
		bool touchedOnRoad = NavigationSystem.instance.IsOnTheRoad(position);
		
		if(touchedOnRoad){   
			landmark.castAbility(this); 		
			StartCoroutine(executeShoots(position));
		}
		
		GUI_BuildMenu.instance.ReleaseMenu();
		GUI_BuildMenu.instance.closeMenu(false);
	}
	
	IEnumerator executeShoots(Vector3 position) {
		stopShoot = false;
		for (int i = 0; i < shotCount; i++) {
			((Landmark_Frostland_3_3)landmark).tower.GetComponent<ArtilleryTower>().landmarkFire(position);			
			yield return new WaitForSeconds(shotDelay);
			if(stopShoot) break;
		}
	}
	
	public static void setStopShoot (){
		stopShoot = true;
	}
}
