/*
 * Fades a placed blood decal sprite and then destroys it. It stays fully visible for timeToHide
 * seconds after Start, then its alpha falls linearly over timeToFade seconds before the object is
 * destroyed.
 */
using UnityEngine;

public class BloodDecal : MonoBehaviour
{
	private Sprite sprite;
	private float placeTime;
	private float timeToHide = 2.0f;
	private float timeToFade = 2.0f;
	
	void Start ()
	{
		sprite = transform.GetComponent<Sprite> ();
		placeTime = Time.time;
	}
	
	void Update ()
	{
		float worldTime = Time.time - placeTime;
		
		if (worldTime > timeToFade + timeToHide)
		{
			Destroy (gameObject);
		}
		else if (worldTime > timeToHide)
		{
			sprite = transform.GetComponent<Sprite> ();

			Color spriteColor = sprite.Color;
			// With both times at 2, at 3 s after placing the alpha is (2 - 1) / 2 = 0.5.
			spriteColor.a = (timeToFade - (worldTime - timeToHide)) / timeToFade;

			sprite.SetColor (spriteColor);
		}
	}
}
