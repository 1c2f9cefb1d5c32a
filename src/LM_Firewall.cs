/*
 * Activates a Firewall with the given damage and type, attaches the particle prefab under it and
 * keeps the ability cast for abilityDuration seconds. The cast ends early when the inherited
 * abort_ flag is set, and then emission is stopped and the firewall deactivated.
 */
using UnityEngine;
using System.Collections;

public class LM_Firewall : LandmarkAbility {
	public float abilityDuration = 10;
	
	public DamageRange damage;
	public HumanBase.DamageType type;
	
	public Firewall firewallObject;
	public GameObject firewallParticle;
	GameObject firewallParticleObject;
	
	float startTime_;
	
	public override bool isReady {
		get {  return true;  }
	}
	public override void execute() {
		base.execute();
		
		StartCoroutine(firewall(abilityDuration));
	}
	
	IEnumerator firewall(float duration) {
		onCast();
		
		firewallObject.activate(damage, type, 10f);
		
		if (firewallParticle) {
			firewallParticleObject = Instantiate(firewallParticle) as GameObject;			
			if (firewallObject) {
				firewallParticleObject.transform.parent = firewallObject.transform;
			}
		}
		
		startTime_ = Time.time;
		float endTime = startTime_ + duration;
		// Polled once a second with <=, so the wall can stay up to a second past abilityDuration.
		while (Time.time <= endTime && !abort_) {
			yield return new WaitForSeconds(1);
		}
		
		// Stop particle emition
		if (firewallParticleObject) {
			// Stops the particle system on each direct child of the particle object.
			for (int firePart=0; firePart < firewallParticleObject.transform.GetChildCount(); firePart++) {
				var fireParticle = firewallParticleObject.transform.GetChild(firePart).particleSystem;
				fireParticle.Stop ();
			}
		}
		
		firewallObject.deactivate();
		
		onStopCast();
	}
}
