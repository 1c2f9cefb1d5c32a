// Stand-in for the EZ GUI sprite and GUI kit: EZAnimation easing and AnimatePosition, which moves an object to a local position over time.
using UnityEngine;

public abstract class EZAnimation : MonoBehaviour
{
	public enum ANIM_MODE { To }

	public delegate float Interpolator(float time, float start, float delta, float duration);

	/// <summary>Quartic ease-out: fast at first, slowing to a stop at duration.</summary>
	public static float quarticOut(float time, float start, float delta, float duration)
	{
		time = time / duration - 1;
		return -delta * (time * time * time * time - 1) + start;
	}
}

/// <summary>
/// Moves its object's local position to a destination over a duration after a delay, eased by an
/// interpolator, then removes itself. It runs while the game is paused (unscaled time).
/// </summary>
public class AnimatePosition : EZAnimation
{
	Vector3 start, delta;
	Interpolator interp;
	float duration, delay, elapsed;
	bool begun;

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay)
	{
		// A new move replaces the one the object is making.
		AnimatePosition anim = sub.GetComponent<AnimatePosition>();
		if (anim == null)
			anim = sub.AddComponent<AnimatePosition>();
		anim.delta = dest;
		anim.interp = interp;
		anim.duration = dur;
		anim.delay = delay;
		anim.elapsed = 0;
		anim.begun = false;
		return anim;
	}

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		if (elapsed < delay)
			return;
		if (!begun)
		{
			// The destination was kept in delta until the start position is known.
			start = transform.localPosition;
			delta -= start;
			begun = true;
		}
		float t = elapsed - delay;
		if (t >= duration)
		{
			transform.localPosition = start + delta;
			Destroy(this);
			return;
		}
		transform.localPosition = new Vector3(interp(t, start.x, delta.x, duration),
			interp(t, start.y, delta.y, duration), interp(t, start.z, delta.z, duration));
	}
}
