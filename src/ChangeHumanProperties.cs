/*
 * When a unit enters this trigger, it gets a new uniform scale and tag and, if it has mob
 * abilities, a new cast delay.
 */
using UnityEngine;

public class ChangeHumanProperties : MonoBehaviour {
    public bool onAllied = false;
    public string newTag;
    public float newCastDelay;
    public float newScale = 1.0f;

	void OnTriggerEnter(Collider other) {
        HumanBase obj = other.gameObject.bindObject<HumanBase>();
        if (obj == null)
            return;

        // Allied units are skipped unless onAllied is set.
        if (!onAllied && obj.isAllied)
            return;

        obj.transform.localScale = new Vector3(newScale, newScale, newScale);
        obj.gameObject.tag = newTag;
        MobsAbilities ability = obj.gameObject.bindObject<MobsAbilities>();
        if (ability != null)
            ability.castDelay = newCastDelay;
    }
}
