/*
 * Flashes this object once. On Start it moves 30 units above Main_Background. It then fades alpha
 * up to a random value from alpha over a random fadeIn time, and back to zero over a random
 * fadeOut time. Each Vector2 holds the min and max passed to Random.Range.
 */
using UnityEngine;
using System.Collections;
using System;

public class Lightning_Effect : MonoBehaviour 
{
	public Vector2 fadeIn = new Vector2(0.025f, 0.1f);
	public Vector2 fadeOut = new Vector2(0.025f, 0.05f);
	public Vector2 alpha = new Vector2(0.25f, 0.55f);

	void Start()
	{
		Vector3 bgPosition = GameObject.Find("Main_Background").transform.position;
		transform.position = new Vector3(bgPosition.x, bgPosition.y + 30, bgPosition.z);
		StartCoroutine("play");
	}

	private IEnumerator play()
	{
		float fade = UnityEngine.Random.Range(fadeIn.x, fadeIn.y);
		iTween.FadeTo(gameObject, iTween.Hash("alpha", UnityEngine.Random.Range(alpha.x, alpha.y),
											"time", fade));

		yield return new WaitForSeconds(fade);
		
		iTween.FadeTo(gameObject, iTween.Hash("alpha", 0,
											"time", UnityEngine.Random.Range(fadeOut.x, fadeOut.y)));
	}
}
