/*
 * Defers showing an ability's UI button until the tutorial tip named abilityTipName is first
 * opened, unless that tip is already recorded in the Tips statistics list. On the first frame the
 * button is pushed 70 units back along z. When the tip opens, the button tweens forward again, the
 * ability is recorded in the Abilities list and the tip handler is unsubscribed.
 */
using UnityEngine;
using System;

public class AbilityPresentation : MonoBehaviour
{
	public string abilityName = "Lightning";
	public string abilityTipName;
	
	private bool activatePresentation;
	private GameObject abilityButton;
	private bool firstUpdate = true;

	void Start () {
		activatePresentation = !StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, abilityTipName);
		
		if (activatePresentation)
		{
			preparePresentation();
		}
	}
	
	void Update () {
		if (activatePresentation && firstUpdate)
		{
			var foundGameObject = Array.Find(Abilities.instance.abilitiesList, (obj) => obj.name == abilityName);
			if (foundGameObject != null)
			{
				abilityButton = foundGameObject.GetComponent<Ability>().uiButton;	
				abilityButton.transform.Translate(0, 0,-70);
			}
			
			firstUpdate = false;
		}
	}
	
	private void AbilityPresent(string tipName)
	{
		if (tipName == abilityTipName)
		{
			// The tween moves the button by exactly +70 on z over one second, undoing the -70
			// offset applied in Update.
			iTween.MoveBy(abilityButton, new Vector3(0, 0, 70), 1);
			presentationEnd();
		}
	}
	
	private void preparePresentation()
	{
		Tips.instance.onTipOpen += AbilityPresent;
	}
	
	private void presentationEnd()
	{
		StatisticsController.instance.addToList(StatisticsController.Lists.Abilities, abilityName);
		Tips.instance.onTipOpen -= AbilityPresent;
	}
}
