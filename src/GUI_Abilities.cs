/*
 * Builds and drives the in-game ability bar. Start spawns one button per available ability, places
 * them side by side and wires each one to its ability. It then writes the spawned button and its
 * arc progress bar back into the ability. Update reads those references every frame to switch each
 * button between ready and cooling down. The bar can slide out of view along z and back, measured
 * from the position recorded when the static instance is first looked up.
 */
using System.Collections;
using UnityEngine;

public class GUI_Abilities : GUI_InGame
{
	//------------------------------------------------------------------------
    // Constants
    //------------------------------------------------------------------------
	
	private const float HideTime = 0.5f;
			
	//------------------------------------------------------------------------
    // Static Variables
    //------------------------------------------------------------------------ 
	
	private static GUI_Abilities instance_;
	
	public static Ability          castSelected = null;
	
	//------------------------------------------------------------------------
    // Private Variables
    //------------------------------------------------------------------------
	
	private Vector3 guiAbilitiesPosition_ = Vector3.zero;
	
	//------------------------------------------------------------------------
    // Protected Variables
    //------------------------------------------------------------------------
	
	public GameObject abilityReadyEffect;
		
	//------------------------------------------------------------------------
    // Getters
    //------------------------------------------------------------------------
	
	public static GUI_Abilities instance
	{
		get
		{
			// The object is looked up by name once and cached; if no object named GUI_Abilities
			// exists, the getter returns null and tries again on the next call.
			if(instance_ == null)
			{
				GameObject instByName = GameObject.Find("GUI_Abilities");
				if(instByName != null)
				{
					instance_ = instByName.GetComponent<GUI_Abilities>();
					// This is the only place the home position for showAbilities and hideAbilities
					// is set, so on an object never reached through this getter both tweens are
					// measured from the zero vector.
					instance_.guiAbilitiesPosition_ = instByName.transform.position;
				}
			}
			return instance_;
		}
	}
	
	//------------------------------------------------------------------------
    // MonoBehaviour overrides
    //------------------------------------------------------------------------
	
	private void Start()
	{
		Vector3 innerOffset = transform.position;
		foreach(GameObject ablGo in Abilities.instance.availibleAbilitiesList)
		{
			Ability ability = ablGo.GetComponent<Ability>();
			// Each button is spawned from the ability's prefab at the running offset, and the next
			// one is shifted right by this button's width; for example, two 40-wide buttons land
			// at x and x+40.
			GameObject abilityButtonGo = Instantiate(ability.uiButton, innerOffset, transform.rotation) as GameObject;
			UIButton abilityButton = abilityButtonGo.GetComponent<UIButton>();
			abilityButton.scriptWithMethodToInvoke = ability;
			abilityButton.controlIsEnabled = true;
			GUI_ArcProgressBar arc = abilityButton.transform.GetComponentInChildren<GUI_ArcProgressBar>();
			// Zero deactivates the arc through its currentValue setter, so the arc starts hidden.
			arc.currentValue = 0.0f;
			
			PackedSprite iconSprite = abilityButton.transform.FindChild("Ability_Icon").GetComponent<PackedSprite>();
			if(iconSprite.GetAnim(ability.name) != null)
				iconSprite.SetFrame(ability.name, 0);
			
			abilityButton.transform.parent = transform;
			// Replaces the prefab reference with the spawned instance; Update relies on this to
			// reach the live button and arc.
			ability.uiButton = abilityButton.gameObject;
			ability.uiProgressBar = arc.gameObject;
			innerOffset.x += abilityButton.width;
		}
	}
	
	//------------------------------------------------------------------------
	
	private void Update()
	{
		foreach(GameObject currAbstract in Abilities.instance.availibleAbilitiesList)
		{
			Ability ability = currAbstract.GetComponent<Ability>();
			UIButton uiBtn = ability.uiButton.GetComponent<UIButton>();
			GUI_ArcProgressBar arcProgress = ability.uiProgressBar.GetComponent<GUI_ArcProgressBar>();
			if(ability.isReady)
			{
				// The button's enabled flag doubles as the previous state, so the sound and the
				// ready effect fire once on the switch to ready, not every frame.
				if(!uiBtn.controlIsEnabled)
				{
					arcProgress.gameObject.SetActive(false);
					AudioManager.instance.playSound("uiSFX/uiAbilityReady", gameObject);
					if(abilityReadyEffect != null)
					{
						GameObject abilityReady = Instantiate(abilityReadyEffect) as GameObject;
						abilityReady.transform.parent = uiBtn.transform;
						abilityReady.transform.localPosition = new Vector3(0, 1, 0);
					}
					uiBtn.controlIsEnabled = true;
				}
			}
			else
			{
				// In the same way, the arc is set up once when cooldown begins, using the upgraded
				// cooldown as its full scale.
				if(uiBtn.controlIsEnabled)
				{
					uiBtn.controlIsEnabled = false;
					arcProgress.gameObject.SetActive(true);
					arcProgress.maxCooldownValue = ability.upgradedAbilityCooldown;
					arcProgress.resetAngle();
				}
				// Set every frame while cooling down; a value of zero or less hides the arc again.
				arcProgress.currentValue = Abilities.instance.showCooldownTime(ability);
			}
		}
	}
	
	//------------------------------------------------------------------------
	
	public void hideAbilities()
	{
		Hashtable args = new Hashtable();
		// Slides the bar 70 units along negative z from its home over HideTime; ignoretimescale
		// keeps the tween running while the time scale is zero.
		args.Add("position", guiAbilitiesPosition_ + new Vector3(0, 0, -70));
		args.Add("time", HideTime);
		args.Add("ignoretimescale", true);
		iTween.MoveTo(gameObject, args);
	}
	
	//------------------------------------------------------------------------
	
	public void showAbilities()
	{
		Hashtable args = new Hashtable();
		args.Add("position", guiAbilitiesPosition_);
		args.Add("time", HideTime);
		args.Add("ignoretimescale", true);
		iTween.MoveTo(gameObject, args);
	}
}
