/*
 * Holds the scene's ability objects and turns an Ability's cooldown state into values for display.
 * The instance property looks up the GameObject named "Abilities" on first use and caches its
 * component. The available list is built once from the names in the Abilities statistics list,
 * each resolved to the child transform of the same name.
 */
using UnityEngine;
using System;

public class Abilities : MonoBehaviour {
	public GameObject[] abilitiesList;
	
	protected static Abilities instance_;
	public static Abilities instance {
		get {
			if (instance_ == null) {
				GameObject gameObj = GameObject.Find("Abilities");
				instance_ = gameObj.GetComponent<Abilities>();
			}
			return instance_;
		}
	}
	
	private GameObject[] availibleAbilitiesList_;
	public GameObject[] availibleAbilitiesList { get { 
			if (availibleAbilitiesList_ == null) {
				string[] abilitiesNames = StatisticsController.instance.getValuesFromList(StatisticsController.Lists.Abilities);
								
				// Only when the statistics list holds more names than the configured array is the
				// array rebuilt from those names; otherwise the inspector array is used as it is.
				if (abilitiesNames.Length > abilitiesList.Length) {
					Array.Clear(abilitiesList, 0, abilitiesList.Length);
					Array.Resize (ref abilitiesList, abilitiesNames.Length);
					
					abilitiesList = Array.ConvertAll(abilitiesNames, (input) => { 
						return transform.FindChild(input).gameObject;
					});
				}
				
				availibleAbilitiesList_ = abilitiesList;
			}
			return availibleAbilitiesList_;
		} }
	
	public Ability selectedAbility { get; private set; }
	
	public float showCooldown (Ability ability) {
		if (ability.isReady) {
			return 1;
		}
		// Fraction of the cooldown already passed, computed as 1 minus remaining time over
		// abilityCooldown: with abilityCooldown 2 and delay 0.5 s away, 1 - 0.25 = 0.75.
		return -((ability.delay - Time.time) / ability.abilityCooldown - 1);
	}
	
	public float showCooldownTime(Ability ability) {
		if (ability.isReady) {
			return 0;
		}
		if (ability.isCast) {
			return ability.upgradedAbilityCooldown;
		}
		return ability.delay - Time.time;
	}
}
