/*
 * Shows, hides or unlocks a region overlay by fading its PackedSprite's alpha and switching a
 * particle emitter, and passes the same request on to the linked GUI_RegionLock. Each public call
 * starts ChangeVisible. That coroutine stops any running iTweens on this object and waits two
 * frames. It then starts or stops the particles and tweens the alpha to 1 or 0 over the duration,
 * or sets it at once when the duration is 0.
 */
using UnityEngine;
using System.Collections;

public class FOW_Effect : MonoBehaviour
{
	public GUI_RegionLock regionLock;
	public ParticleEmitter particle;

	private PackedSprite sprite_;
	private PackedSprite sprite
	{
		get {
			if (sprite_ == null) {
				sprite_ = GetComponent<PackedSprite>();
			}

			return sprite_;
		}
	}

	public void Show (float duration, bool showButton)
	{
		StartCoroutine (ChangeVisible (1, duration));
		if (showButton) {
			regionLock.Show(duration);
		}
		else {
			regionLock.Hide(duration);
		}
	}

	public void Hide (float duration)
	{
		StartCoroutine (ChangeVisible (0, duration));
		regionLock.Hide(duration);
	}

	public void Unlock (float duration)
	{
		StartCoroutine (ChangeVisible (0, duration));
		regionLock.Unlock(duration);
	}

	public void changeButtonEnabled (bool isEnable)
	{
		regionLock.setButtonEnabled(isEnable);
	}

	IEnumerator ChangeVisible (float fadeTo, float duration)
	{
		// Stopping the running tweens first keeps an earlier fade from fighting this one.
		iTween.Stop(gameObject);
		yield return null;
		yield return null;

		if(fadeTo == 1)
		{
			PlayEffect();
		}
		else
		{
            StopEffect (duration == 0);
		}

		if(duration > 0)
		{
			// iTween calls SetFadeColor by name on each update with the interpolated alpha,
			// starting from the current alpha, so an interrupted fade carries on from where it
			// was.
			iTween.ValueTo (gameObject, iTween.Hash ("from", sprite.color.a, "to", fadeTo, "time", duration, "onupdate", "SetFadeColor"));
        }
        else
        {
            SetFadeColor(fadeTo);
        }


    }

	private void PlayEffect()
	{
		if (particle != null)
		{
			particle.gameObject.SetActive(true);
			particle.emit = true;
		}
	}

	private void StopEffect(bool immidiate = false)
	{
	    if (particle != null)
		{
			if (immidiate)
			{
				particle.gameObject.SetActive(false);
			}
			else
			{
				particle.gameObject.SetActive(false);
			}
		}
	}

	void SetFadeColor (float newAlpha)
	{
	        Color c = sprite.Color;
	        c.a = newAlpha;
	        sprite.SetColor(c);
	}
}
