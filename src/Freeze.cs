/*
 * Sizes an ice block effect and attaches it to a unit. On Start it finds the HumanBase through its
 * parent, sets the BlockMy particle start size to the larger side of the unit's current sprite
 * times sizeMod, then moves under that sprite, centred on it.
 */
using UnityEngine;

public class Freeze : MonoBehaviour
{
	private Animation iceAnimation_;
	private HumanBase human_;
	public float sizeMod = 1.0f;
	
	private float freezeTime;
	
	private Animation iceAnimation
	{
		get
		{
			if (iceAnimation_ == null)
			{
				iceAnimation_ = Utils.bindObject<Animation> ("iceBlockModel", transform);
			}
			
			return iceAnimation_;
		}
	}
	
	private HumanBase human
	{
		get
		{
			if (human_ == null)
			{
				human_ = Utils.bindObject<HumanBase> (transform.parent);
			}
			
			return human_;
		}
	}

    void Start ()
    {
		float maxSize = human.sprite.CurrentSprite.width > human.sprite.CurrentSprite.height ? human.sprite.CurrentSprite.width : human.sprite.CurrentSprite.height;
		ParticleSystem particle = transform.FindChild("BlockMy").GetComponent<ParticleSystem>();
		particle.startSize = maxSize * sizeMod;
		
		// The human lookup must come before this reparenting, because the getter reads
		// transform.parent.
		transform.parent = human.sprite.CurrentSprite.transform;
        transform.localPosition = Vector3.zero;
    }
}
