// Stand-in for the EZ GUI sprite and GUI kit: frame animations (UVAnimation) played on the engine's time, AutoSpriteBase and PackedSprite.
using System;
using UnityEngine;

/// <summary>
/// A named animation: frameCount frames shown at framerate frames a second, then loopCycles more
/// times (-1 loops for ever). The art is blank, so a frame is only a number.
/// </summary>
[Serializable]
public class UVAnimation
{
	public enum ANIM_END_ACTION { Do_Nothing, Play_Default_Anim }

	public string name = string.Empty;
	public int frameCount;
	public float framerate = 15f;
	public int loopCycles;
	public ANIM_END_ACTION onAnimEnd = ANIM_END_ACTION.Do_Nothing;
	[NonSerialized] public int index = -1;

	/// <summary>Frames of one cycle; an animation without frames still takes one frame's time.</summary>
	internal int Frames { get { return Mathf.Max(1, frameCount); } }

	/// <summary>Seconds one cycle takes.</summary>
	public float GetLength()
	{
		return framerate > 0 ? Frames / framerate : 0f;
	}

	internal UVAnimation Clone()
	{
		return (UVAnimation)MemberwiseClone();
	}
}

public abstract class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];
	public int defaultAnim;
	public bool playAnimOnStart;

	UVAnimation curAnim;
	int curFrame;
	bool animating;
	bool paused;
	float frameTimer;
	int cyclesLeft;

	// The SuperSprite that drives this sprite listens here.
	internal Action<AutoSpriteBase, int> frameChanged;
	internal Action<AutoSpriteBase> animCompleted;

	internal int CurrentFrame { get { return curFrame; } }
	internal bool IsAnimating { get { return animating && !paused; } }

	public UVAnimation GetAnim(string name)
	{
		for (int i = 0; i < animations.Length; i++)
		{
			if (animations[i].name == name)
			{
				animations[i].index = i;
				return animations[i];
			}
		}
		return null;
	}

	UVAnimation animAt(int index)
	{
		if (index < 0 || index >= animations.Length)
			return null;
		animations[index].index = index;
		return animations[index];
	}

	public UVAnimation GetCurAnim() { return curAnim; }

	public void PlayAnim(UVAnimation anim, int frame)
	{
		if (anim == null)
			return;
		curAnim = anim;
		curFrame = Mathf.Clamp(frame, 0, anim.Frames - 1);
		cyclesLeft = anim.loopCycles;
		frameTimer = 0f;
		animating = true;
		paused = false;
	}

	public void PlayAnim(UVAnimation anim) { PlayAnim(anim, 0); }

	public void PlayAnim(int index) { PlayAnim(animAt(index), 0); }

	public void PlayAnim(string name) { PlayAnim(GetAnim(name), 0); }

	/// <summary>Plays the animation unless it is already the one playing.</summary>
	public void DoAnim(UVAnimation anim)
	{
		if (anim != curAnim || !animating)
			PlayAnim(anim, 0);
	}

	public void DoAnim(int index) { DoAnim(animAt(index)); }

	public void DoAnim(string name) { DoAnim(GetAnim(name)); }

	/// <summary>Shows a frame of an animation and stops playing.</summary>
	public void SetFrame(int animIndex, int frame) { showFrame(animAt(animIndex), frame); }

	public void SetFrame(string animName, int frame) { showFrame(GetAnim(animName), frame); }

	public void SetFrame(string animName) { showFrame(GetAnim(animName), 0); }

	void showFrame(UVAnimation anim, int frame)
	{
		if (anim == null)
			return;
		curAnim = anim;
		curFrame = Mathf.Clamp(frame, 0, anim.Frames - 1);
		animating = false;
	}

	public void SetFramerate(float fps)
	{
		if (curAnim != null)
			curAnim.framerate = fps;
	}

	internal void StopAnim() { animating = false; }

	internal void PauseAnim() { paused = true; }

	internal void UnpauseAnim() { paused = false; }

	public override void Clear()
	{
		base.Clear();
		animations = new UVAnimation[0];
		curAnim = null;
		curFrame = 0;
		animating = paused = false;
	}

	/// <summary>Copies the look and the animations (as own copies, so a framerate change stays here).</summary>
	public override void Copy(SpriteRoot s)
	{
		base.Copy(s);
		AutoSpriteBase a = s as AutoSpriteBase;
		if (a == null)
			return;
		animations = Array.ConvertAll(a.animations, x => x.Clone());
		defaultAnim = a.defaultAnim;
		playAnimOnStart = a.playAnimOnStart;
	}

	protected virtual void Start()
	{
		if (playAnimOnStart && curAnim == null)
			PlayAnim(defaultAnim);
	}

	protected virtual void Update()
	{
		if (!animating || paused || curAnim == null || curAnim.framerate <= 0)
			return;
		frameTimer += Time.deltaTime;
		float frameTime = 1f / curAnim.framerate;
		while (animating && !paused && frameTimer >= frameTime)
		{
			frameTimer -= frameTime;
			stepFrame();
			if (curAnim == null || curAnim.framerate <= 0)
				break;
			frameTime = 1f / curAnim.framerate;
		}
	}

	void stepFrame()
	{
		UVAnimation anim = curAnim;
		if (curFrame + 1 < anim.Frames)
			curFrame++;
		else if (cyclesLeft != 0)
		{
			if (cyclesLeft > 0)
				cyclesLeft--;
			curFrame = 0;
		}
		else
		{
			animating = false;
			if (animCompleted != null)
				animCompleted(this);
			if (anim.onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim && curAnim == anim && !animating)
				PlayAnim(defaultAnim);
			return;
		}
		if (frameChanged != null)
			frameChanged(this, curFrame);
	}
}

public class PackedSprite : AutoSpriteBase
{
}
