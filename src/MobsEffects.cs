/*
 * Spawns particle effects on a mob's GameObject. It handles effects chosen by EffectType, extra
 * effects grouped under an "extra" child so they can be removed together, and water splashes while
 * the mob moves. playEffect indexes the particles array by the enum's integer value, so the array
 * must list the prefab fields in EffectType order. The array is built in Start or in
 * initWithTemplate, which copies prefab references from another instance. Effects appear at the
 * center of the current sprite of the attached HumanBase, and splashes are rotated from
 * EnemyBase.CurrentAngle.
 */
using UnityEngine;

public class MobsEffects : MonoBehaviour {
    

	/// <summary>
	/// Order matters: each value's integer (hit = 0 through born = 16) is the index into particles,
	/// so adding or reordering members needs the same change to both array initialisers.
	/// </summary>
	public enum EffectType
	{
		hit,
		die,
		regeneration,
		speedup,
		speeddown,
        demonessSpeedDown,
		resistanceup,
		resistancedown,
		poison,
		burn,
		freeze,
		fear,
        teleport,
        convert,
        stun,
        waterSplash,
        born

	};

    public Transform particleHit;
    public Transform particleDie;
    public Transform particleRegeneration;
    public Transform particleSpeedUp;
    public Transform particleSpeedDown;
    public Transform particleDemonessSpeedDown;
    public Transform particleResistanceUp;
    public Transform particleResistanceDown;
    public Transform particlePoison;
    public Transform particleBurn;
    public Transform particleFreeze;
    public Transform particleFear;
    public Transform particleTeleport;
    public Transform particleConvert;
    public Transform particleStun;
    public Transform particleWaterSplash;
    public Transform particleBorn;

	/// <summary>
	/// Null until Start or initWithTemplate runs, so calling playEffect(EffectType) before either
	/// would fail on the index.
	/// </summary>
	Transform[] particles;

    /// <summary>
    /// Checked every frame by Update to decide whether to emit water splashes.
    /// </summary>
    public bool enableWaterSplashes { get; set; }

    /// <summary>
    /// Prefabs spawned together by playInstantinateEffects and kept under the extra_ child.
    /// </summary>
    public Transform[] InstantinateEffects;

    /// <summary>
    /// Assigns the template's prefab references, then rebuilds particles and extra_ so effects can
    /// play before Start has run.
    /// </summary>
    public void initWithTemplate(MobsEffects template)
    {
        particleHit = template.particleHit;
        particleDie = template.particleDie;
        particleRegeneration = template.particleRegeneration;
        particleSpeedUp = template.particleSpeedUp;
        particleSpeedDown = template.particleSpeedDown;
        particleDemonessSpeedDown = template.particleDemonessSpeedDown;
        particleResistanceUp = template.particleResistanceUp;
        particleResistanceDown = template.particleResistanceDown;
        particlePoison = template.particlePoison;
        particleBurn = template.particleBurn;
        particleFreeze = template.particleFreeze;
        particleFear = template.particleFear;
        particleTeleport = template.particleTeleport;
        particleConvert = template.particleConvert;
        particleStun = template.particleStun;
        particleWaterSplash = template.particleWaterSplash;
        particleBorn = template.particleBorn;
        InstantinateEffects = template.InstantinateEffects;
        // The array holds the field values as they are at this moment, so later assignments to the
        // particle fields are not seen until it is rebuilt.
        particles = new Transform[]{particleHit,particleDie,particleRegeneration,particleSpeedUp,particleSpeedDown,
        particleDemonessSpeedDown,particleResistanceUp,particleResistanceDown,particlePoison,particleBurn,particleFreeze,
        particleFear,particleTeleport,particleConvert,particleStun,particleWaterSplash,particleBorn};
        // Stays null when there is no child named "extra", which makes playInstantinateEffects and
        // destroyInstantinateEffects do nothing.
        extra_ = transform.FindChild("extra");
        

    }


	// Use this for initialization
	void Start () {
        particles = new Transform[]{particleHit,particleDie,particleRegeneration,particleSpeedUp,particleSpeedDown,
        particleDemonessSpeedDown,particleResistanceUp,particleResistanceDown,particlePoison,particleBurn,particleFreeze,
        particleFear,particleTeleport,particleConvert,particleStun,particleWaterSplash,particleBorn};
        extra_ = transform.FindChild("extra");
	
	}
    Transform extra_;

    /// <summary>
    /// Ground point of the last splash; it starts at the origin, so the first splash needs a hit
    /// more than 7 units from it.
    /// </summary>
    Vector3 LastPosition;

	// Update is called once per frame
	void Update () {
        if (enableWaterSplashes) {
            waterWalkEffect();
        }
    }


    public Transform playEffect(EffectType effect) {
        // For example, EffectType.burn (9) selects particleBurn; a null prefab makes playEffect
        // return null.
        Transform particle = particles[(int)effect];
        return playEffect(particle);
	}

    public Transform playEffect(Transform particle) {
        Transform transform = null;
        if(particle != null)
        {
            // The effect spawns at the current sprite's position plus its center offset, with the
            // mob's rotation. It is parented to the mob so it follows it. A HumanBase component is
            // required.
            SpriteRoot cs = GetComponent<HumanBase>().sprite.CurrentSprite;
            Vector3 position = cs.transform.position + cs.GetCenterPoint();
            transform = Instantiate(particle, position, gameObject.transform.rotation) as Transform;                                    
            transform.parent = gameObject.transform;
		}
        return transform;
    }

    public void playInstantinateEffects()
    {
        if (extra_ != null&&InstantinateEffects!=null&&InstantinateEffects.Length>0)
        {

            for (var s = 0; s < InstantinateEffects.Length; s++)
            {
                var p = playEffect(InstantinateEffects[s]);
                if (p != null) {
                    // Reparenting under extra_ is what lets destroyInstantinateEffects remove this
                    // group in one pass.
                    p.transform.parent = extra_;                        
                }
            }


        }
    }

    public void destroyInstantinateEffects()
    {

        if (extra_ != null && InstantinateEffects != null && InstantinateEffects.Length > 0)
        {

            // Walks the children from last to first and destroys every child of extra_, including
            // any not spawned by playInstantinateEffects.
            for (var s = extra_.transform.GetChildCount() - 1; s >= 0; s--)
            {
                Destroy(extra_.transform.GetChild(s).gameObject);
            }


        }
    }

    public void waterWalkEffect() {

        RaycastHit hit;

        // Casts down up to 100 units and splashes only when the ground hit is more than 7 units
        // from the last splash point; a move of 5 units produces nothing.
        if (particleWaterSplash != null && Physics.Raycast(transform.position, -Vector3.up, out hit, 100) && Vector3.Distance(hit.point, LastPosition) > 7)
        {
            LastPosition = hit.point;

            // Random offset of up to 2 units in x and z around the mob, at the mob's height.
            Vector3 waterSplashPosition = new Vector3(transform.position.x + Random.Range(-2f, 2f), transform.position.y, transform.position.z + Random.Range(-2f, 2f));
            // Yaw is the enemy's CurrentAngle plus 45 degrees; this needs an EnemyBase component
            // on the same object.
            Quaternion waterSplashRotation = Quaternion.Euler(0, GetComponent<EnemyBase>().CurrentAngle + 45, 0);

            // Not parented to the mob, so the splash stays where it was spawned.
            Transform waterParticle = (Transform)Instantiate(particleWaterSplash, waterSplashPosition, waterSplashRotation);

            waterParticle.particleSystem.Play();
        }
    }


}
