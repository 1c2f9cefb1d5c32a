/*
 * Each frame, gives a one-second damage-over-time buff to enemies within radius that match the
 * liveActualFootmanEnemies filter. After duration seconds it stops every particle system in its
 * hierarchy. The properties must be set before Start, which reads duration.
 */
using System.Collections;
using UnityEngine;

public class Napalm : MonoBehaviour
{
	public DamageRange damage { get; set; }

    public HumanBase.DamageType damageType { get; set; }

    public float duration { get; set; }

    public float radius { get; set; }

	void Start()
    {
        StartCoroutine(stop(duration));	
	}	

	public IEnumerator stop(float pauseBeforeStop)
    {
        yield return new WaitForSeconds(pauseBeforeStop);        
        stop();
    }

    public void stop()
    {
        Utils.applyToAllObjectsRecursively(transform, (x) => 
        {
            ParticleSystem system = x.particleSystem;
            if (system != null) system.Stop();
        });
    }

    void Update()
    {
        UnitsLayer.instance.ApplyToAllInRadius(transform.position, radius, UnitsLayer.liveActualFootmanEnemies, napalmApply);
    }

    private void napalmApply(HumanBase human, float radius)
    {
        // Adds the buff only when none is present, so a unit standing inside keeps a single buff
        // instead of stacking; a new one is added after the old one ends.
        if (!human.ContainsBuff(HumanEffect.EffectType.NapalmEffect))
        {
            human.AddBuff(new DotDamage(null, HumanEffect.EffectType.NapalmEffect, damage, HumanBase.DamageType.Unresistable, 1f));
        }
    }
}
