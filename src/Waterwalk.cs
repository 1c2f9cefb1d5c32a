/*
 * Marks enemies as being in water while they are inside this trigger. Entry adds a WaterEffect
 * buff and, when changeFootprints is set, turns footprint decals off and water splashes on. Exit
 * undoes both.
 */
using UnityEngine;

public class Waterwalk : MonoBehaviour
{
	public float speedMultiplier = 0.5f;
	private float defaultSpeed;
	public bool changeFootprints = true;

	protected virtual void OnTriggerEnter(Collider other)
	{
	    // Only enemies with a Decals component count, which is the same test used on exit.
	    if (other.gameObject.tag == Tag.Enemy && other.GetComponent<Decals>() != null)
		{
			if(changeFootprints) {
				other.GetComponent<Decals>().seedFootprints = false;
				other.GetComponent<MobsEffects>().enableWaterSplashes = true;
			}
			other.GetComponent<EnemyBase>().AddBuff(new WaterEffect());
		}
	}
	protected virtual void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == Tag.Enemy && other.GetComponent<Decals>() != null)
		{
			if(changeFootprints) {
				other.GetComponent<Decals>().seedFootprints = true;
				other.GetComponent<MobsEffects>().enableWaterSplashes = false;
			}
			other.GetComponent<EnemyBase>().RemoveBuffByType(HumanEffect.EffectType.WaterEffect);
		}
	}
}
