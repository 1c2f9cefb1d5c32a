/*
 * Base for player and landmark abilities: it keeps cooldown timing in delay, handles selection
 * from the UI button and raises cast events. A button press calls handlePick, which marks this
 * ability selected and waits for the next tap. handleDrop then calls the subclass's execute unless
 * the tap hit a GUI object. Subclasses call onCast and onStopCast to raise the events and keep
 * isCast current, and delay and cooldown are saved to and restored from wave snapshots under
 * abilityName.
 */
using UnityEngine;
using System.Collections;
using System;

public abstract class Ability : MonoBehaviour {
	public GameObject uiButton;
	public GameObject uiProgressBar;
	
	public float abilityCooldown = 2f;
	public int landmarkAbilityCost = 100;
	
	[HideInInspector]
	public Landmark landmark;
	
	public Action<Ability> onAbilityCast;
	public Action<Ability> onAbilityStopCast;
	
	/// <summary>
	/// Game time, in Time.time, at which the cooldown ends.
	/// </summary>
	public float delay { get; protected set; }
	public virtual bool isReady {
		get {
			return false;
		}
	}
	
	protected abstract string abilityName { get; }

	public bool isCast { get; set; }
	protected abstract bool isContinuous { get; }
	
	protected float upgradedAbilityCooldown_;
	public virtual float upgradedAbilityCooldown {
		get {
			return abilityCooldown;
		}
	}
	
	protected float upgradedLifeTime_;
	public virtual float upgradedLifeTime {
		get {
			return abilityCooldown;
		}
	}
	
	protected virtual void Awake () {
		// Scaled once by the skill value and truncated to int: 100 at a skill value of 0.85
		// becomes 85.
		landmarkAbilityCost = (int)(landmarkAbilityCost*SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.PlayerLandmarkprice));
	}
	
	protected virtual void Start () {
		WavesManager.instance.onMakeSnapshot += onWaveSnapshot;
		WavesManager.instance.onRewindToSnapshot += onRewindToSnapshot;
		
		uiButton.transform.FindChild("Ability_Selector").gameObject.SetActive(false);
	}
	
	protected virtual void onRewindToSnapshot(int arg1, WavesManager.WaveSnapshot waveSnapshot) {
		// Returns when no entry of this type is stored. Delay is saved relative to the time of
		// saving, so a cooldown with 5 s left still has 5 s left after the rewind, whatever the
		// current time.
		var abilitySnapshot = waveSnapshot.extra[abilityName] as AbilitySnapshot;
		if (abilitySnapshot == null) {
			return;
		}
		
		delay = abilitySnapshot.delay + Time.time;
		abilityCooldown = abilitySnapshot.abilityCooldown;
	}
	
	protected virtual void onWaveSnapshot(WavesManager.WaveSnapshot waveSnapshot) {
		var abilitySnapshot = new AbilitySnapshot();
		// Stored as remaining time: delay 15 saved at time 10 stores 5.
		abilitySnapshot.delay = delay - Time.time;
		abilitySnapshot.abilityCooldown = abilityCooldown;
		
		waveSnapshot.extra[abilityName] = abilitySnapshot;
	}
	
	protected class AbilitySnapshot {
		public float abilityCooldown { get; set; }
		public float delay { get; set; }
		public bool isCast { get; set; }
	}
	
	public void handlePick() {
		if (TheGame.pause) {
			return;
		}
		// Pressing the button of the ability that is already selected deselects it without waiting
		// for a tap.
		if (GUI_Abilities.castSelected && GUI_Abilities.castSelected.name == this.name) {
			uiButton.transform.FindChild("Ability_Selector").gameObject.SetActive(false);
			GUI_Abilities.castSelected = null;
			return;
		}
		UIManager.instance.AddMouseTouchPtrListener(handleDrop);
		uiButton.transform.FindChild("Ability_Selector").gameObject.SetActive(true);
		GUI_Abilities.castSelected = this;
	}

	public void handleDrop(POINTER_INFO ptr){
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) 
		{
			UIManager.instance.RemoveMouseTouchPtrListener(handleDrop);
			StartCoroutine("clickDelay");
			uiButton.transform.FindChild("Ability_Selector").gameObject.SetActive(false);
			
			// A tap on a GUI-layer object cancels the cast unless that object's name contains
			// "Startwave". The listener is removed and the selector hidden in either case.
			if(ptr.targetObj != null)
				if(ptr.targetObj.gameObject.layer == LayerMask.NameToLayer("GUI")){
					if(!ptr.targetObj.name.Contains("Startwave")){
						return;
					}
				}
			
			execute();
		}
	}
	
	/// <summary>
	/// Clears the selection after 0.1 s, and only if it still points to an ability with this name.
	/// </summary>
	private IEnumerator clickDelay() {
		yield return new WaitForSeconds(0.1f);
		if(GUI_Abilities.castSelected && GUI_Abilities.castSelected.name == this.name)
			GUI_Abilities.castSelected = null;
	}
	
	public void setDelay(float cooldown) {		
		delay = Time.time + cooldown;
	}
	
	public virtual void execute() { }
	
	public virtual void stop() { }
	
	protected virtual void onCast() {
		if (onAbilityCast != null) {
			onAbilityCast(this);
		}
		isCast = true;
	}
	
	protected virtual void onStopCast() {
		if (onAbilityStopCast != null) {
			onAbilityStopCast(this);	
		}
		isCast = false;
	}
}
