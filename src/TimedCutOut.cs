/*
 * Plays a timed reveal. Show tweens the material's _Cutoff from 1 down to minValue while the
 * sphere collider grows from radius 0 and its center slides from the "Start" child to the "Center"
 * child. Hide fades the _Color alpha to 0 and then deactivates the object. Enemies entering the
 * trigger are killed.
 */
using UnityEngine;

public class TimedCutOut : MonoBehaviour {

	public float minValue = 0.04f;
	public float maxColliderRadius = 1.0f;

	public void Show(float time) {
		
		gameObject.SetActive(true);

		// The alpha is reset because Hide leaves it at 0. Edits to sharedMaterial reach every
		// renderer that uses that material.
		setAlpha(1);
		iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", minValue, "time", time, "onupdate", "updateAlpha"));
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", maxColliderRadius, "time", time, "onupdate", "updateCollider"));
		iTween.ValueTo(gameObject, iTween.Hash("from", transform.FindChild("Start").localPosition, "to", transform.FindChild("Center").localPosition, "time", time, "onupdate", "updateCenter"));

        // The starting values are written directly so nothing from an earlier run shows before the
        // tweens first update.
        gameObject.renderer.sharedMaterial.SetFloat("_Cutoff", 1);
        gameObject.GetComponent<SphereCollider>().radius = 0;

	}

	public void Hide(float time) {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", time, "onupdate", "setAlpha", "oncomplete", "onHide"));
	}

	void onHide() {
		gameObject.SetActive(false);
	}

	void updateAlpha(float newValue) {
		gameObject.renderer.sharedMaterial.SetFloat("_Cutoff", newValue);
	}

	void updateCollider(float newValue) {
		gameObject.GetComponent<SphereCollider>().radius = newValue;
	}

	void setAlpha(float newAlpha) {
		Color color = gameObject.renderer.sharedMaterial.GetColor("_Color");
		color.a = newAlpha;
		gameObject.renderer.sharedMaterial.SetColor("_Color", color);
	}

	void updateCenter(Vector3 newCenter) {
		gameObject.GetComponent<SphereCollider>().center = newCenter;
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == Tag.Enemy && other.name != "Paladin_custom") {
			other.gameObject.GetComponent<HumanBase>().kill(true);
		}
    }
}
