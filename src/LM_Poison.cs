/*
 * Runs a timed poison-cloud landmark ability. execute clears the abort flag, starts the CastPoison
 * coroutine and counts the cast. The coroutine marks the ability as casting, spawns a growing
 * cloud, then waits out the duration or an abort. While isCast is true, Update poisons every enemy
 * in range each frame, so the damage window is exactly the span between onCast and onStopCast.
 */
using UnityEngine;
using System.Collections;


public class LM_Poison : LandmarkAbility
{
    public GameObject poisonCloudEffect;

    GameObject cloud;

    public Vector3 startCloudScale = new Vector3(50.0f, 50.0f, 50.0f);
    public Vector3 endCloudScale = new Vector3(150.0f, 150.0f, 150.0f);
	public float scaleTime = 5.0f;
    public float abilitieDuration = 15.0f;
    public float fadeOutTime = 3.0f;
    public float poisonRadius = 150.0f;
    
	public float effectDuration = 5.0f;
	public DamageRange effectDamage;

    override public bool isReady { get { return true; } }

    override public void execute()
    {
        base.execute();
        StartCoroutine("CastPoison");
        stat_CastCloud();
    }

    /// <summary>
    /// Polls once per fixed step so an abort set by stop ends the cast early; only an aborted cast
    /// destroys the spawned cloud here.
    /// </summary>
    IEnumerator CastPoison()
    {
        onCast();
        AudioManager.instance.playSound("landmarksSFX/BubbleBlast", gameObject, false, false, Vector3.zero);
        if (poisonCloudEffect)
        {
            cloud = Instantiate(poisonCloudEffect, transform.position, Quaternion.identity) as GameObject;
            cloud.transform.localScale = startCloudScale;
            iTween.ScaleTo(cloud, endCloudScale, scaleTime);
        }

        float stopTime = Time.time + abilitieDuration;

        while (Time.time < stopTime && !abort_)
        {
            yield return new WaitForFixedUpdate();
        }

        if (abort_)
        {
            Destroy(cloud);
        }

        onStopCast();
    }

    public void addPoison(HumanBase enemy, float distance)
    {
        // The buff check keeps one poison effect per enemy; once it expires, an enemy still in
        // range is poisoned again on the next frame.
        if (!enemy.ContainsBuff(HumanEffect.EffectType.LMPoisonEffect))
        {
            enemy.AddBuff(new DotDamage(MobsEffects.EffectType.poison, HumanEffect.EffectType.LMPoisonEffect, effectDamage, HumanBase.DamageType.Unresistable, effectDuration));
        }
    }

    protected override void Start()
    {
        base.Start(); //this calls the base class's start method, and is necessary unless you have a good reason not to.
        AudioManager.instance.playSound("landmarksSFX/BubbleIdle", gameObject, true, false, Vector3.zero);
    }

    void Update()
    {
        if (isCast)
        {
            UnitsLayer.instance.ApplyToAllInRadius(transform.position, poisonRadius, UnitsLayer.onlyEnemies, addPoison);
        }
    }

    protected override void onCast()
    {
        // Plays the second sprite animation only when the sprite has one.
        if(landmark.GetComponent<PackedSprite>().animations.Length > 1)
            landmark.GetComponent<PackedSprite>().DoAnim(1);
        base.onCast();
    }

    protected virtual void stat_CastCloud()
    {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.PoisonCloudCast, 1);
    }
}
