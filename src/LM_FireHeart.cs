/*
 * Runs a timed explosion through a Firewall object. After explosionDelay it deals a short burst of
 * instantDamage, then after dotDelay it deals dotDamage over the rest of overallExplosionDuration.
 * Each wait also ends early when the inherited abort_ flag is set; this skips the damage still to
 * come, but the firewall is still deactivated and onStopCast still raised.
 */
using UnityEngine;
using System;
using System.Collections;

public class LM_FireHeart : LandmarkAbility {
	const float explosionDelay = 1.5f;
	const float dotDelay = 0.6f;
	
	public Firewall firewallObject;	
	public GameObject explosionEffect;	
	GameObject explosion;
	
	static Action<Transform> ks;
	
	public DamageRange instantDamage = new DamageRange(80, 100);
	public DamageRange dotDamage = new DamageRange(20, 25);
	
	public float overallExplosionDuration = 5;

	public override bool isReady {
		get { return true; }
	}
    protected override void Start()
    {
        base.Start();
    }

	public override void execute() {
		base.execute();

		StartCoroutine(castExplosion());
		stat_CastExplosion();
	}
	
	IEnumerator castExplosion() {
		onCast();
		
        if (explosionEffect) {
            explosion = Instantiate(explosionEffect, transform.position, Quaternion.identity) as GameObject;
        }	
		
		float explosionTime = Time.time + explosionDelay;
		while (Time.time < explosionTime && !abort_) {
			yield return new WaitForFixedUpdate();
		}
		
		if (!abort_) {
			firewallObject.activate(instantDamage, HumanBase.DamageType.Unresistable, 0.1f, true);
			// The burst lasts two physics steps before the firewall is turned off.
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			firewallObject.deactivate();
		}
		
		float preDotTime = Time.time + dotDelay;
		while (Time.time < preDotTime && !abort_) {
			yield return new WaitForFixedUpdate();
		}
		
		if (!abort_) {
			firewallObject.activate(dotDamage, HumanBase.DamageType.Unresistable, overallExplosionDuration - dotDelay);	
		}
		
		// Counted from the end of the wait before the damage over time, so with the default values
		// the cast runs about 1.5 + 0.6 + 4.4 = 6.5 s.
		float dotTime = Time.time + (overallExplosionDuration - dotDelay);
		while (Time.time < dotTime && !abort_) {
			yield return new WaitForFixedUpdate();
		}
		
		// An aborted explosion is destroyed; otherwise its particle systems are only stopped.
		if (abort_) {
			Destroy(explosion);
		}
		
		firewallObject.deactivate();
		
		stopExplosion();
		onStopCast();
		yield break;		
	}
	
	void stopExplosion() {
		if (explosion != null) {
			Utils.applyToAllObjectsRecursively(explosion.transform, obj => {
				var emiter = obj.GetComponent<ParticleSystem>();
				if (emiter != null) {
					emiter.Stop();
				}
			});
		}
	}
    protected virtual void stat_CastExplosion()
    {
        Achievements.instance.completeAchieve("FireHeart");
    }
}
