/*
 * Fades this object's alpha up to alphaMax while starting the ParticleSystem on its parent, then
 * fades it back to zero and stops the particles. blackIn and blackOut each start a coroutine and
 * return its fade time so the caller knows how long it lasts. blackOutNow stops the particles and
 * fades over one second at once.
 */
using UnityEngine;
using System.Collections;

public class BlackOutEffect : MonoBehaviour
{
	public float fadeInTime = 2.0f;
	public float fadeOutTime = 2.0f;
	public float alphaMax = 0.4f;

	public float blackIn ()
	{
		StartCoroutine ("blackInCoroutine");
		return fadeInTime;
	}
	private IEnumerator blackInCoroutine()
	{
		ParticleSystem particle = gameObject.transform.parent.GetComponent<ParticleSystem>();
		float effectDuration = particle.duration;

		iTween.FadeTo (gameObject, alphaMax, fadeInTime);
		// Particles start 30% of the way into the fade: with fadeInTime 2 they start at 0.6 s, and
		// the last 1.4 s are waited out after.
		yield return new WaitForSeconds (0.3f * fadeInTime);
		particle.Play ();
		yield return new WaitForSeconds (fadeInTime - 0.3f * fadeInTime);

	}

	public float blackOut ()
	{
		StartCoroutine("blackOutCoroutine");
		return fadeOutTime;
	}

    public void blackOutNow()
    {
        ParticleSystem particle = gameObject.transform.parent.GetComponent<ParticleSystem>();
        particle.Stop(true);
        iTween.FadeTo(gameObject, 0, 1);
    }

	private IEnumerator blackOutCoroutine()
	{
		ParticleSystem particle = gameObject.transform.parent.GetComponent<ParticleSystem>();
		float remainTime = particle.duration - particle.time;
		if (remainTime < fadeOutTime) {
			remainTime += particle.duration;
		}
		// Waits until fadeOutTime before the end of a particle cycle; with duration 5, time 4 and
		// fadeOutTime 2, only 1 s remains, so it moves to the next cycle (6) and waits 4 s.
		yield return new WaitForSeconds (remainTime - fadeOutTime);
		particle.Stop(true);
		iTween.FadeTo (gameObject, 0, fadeOutTime);
	
	}

}
