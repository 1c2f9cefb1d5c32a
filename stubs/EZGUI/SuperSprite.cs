// Stand-in for the EZ GUI sprite and GUI kit: SuperSprite, which plays animations made of the animations of several sprites.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One step of a SuperSpriteAnim: the animation animName of sprite.</summary>
[Serializable]
public class SuperSpriteAnimElement
{
	public AutoSpriteBase sprite;
	public string animName = string.Empty;
}

/// <summary>
/// Plays its elements one after another, then loopCycles more times (-1 loops for ever); the
/// owning SuperSprite hears when it ends.
/// </summary>
[Serializable]
public class SuperSpriteAnim
{
	public string name = string.Empty;
	public int loopCycles;
	public SuperSpriteAnimElement[] spriteAnims = new SuperSpriteAnimElement[0];

	[NonSerialized] internal SuperSprite owner;
	SpriteBase.AnimFrameDelegate frameDelegate;
	int element;
	int cyclesLeft;
	bool running;

	public bool IsRunning { get { return running && Current != null && Current.IsAnimating; } }

	internal AutoSpriteBase Current
	{
		get { return element < spriteAnims.Length ? spriteAnims[element].sprite : null; }
	}

	public void SetAnimFrameDelegate(SpriteBase.AnimFrameDelegate del) { frameDelegate = del; }

	public void Play(int frame)
	{
		if (owner != null)
			owner.becomeCurrent(this);
		cyclesLeft = loopCycles;
		running = true;
		playElement(0, frame);
	}

	internal void Stop()
	{
		running = false;
		if (Current != null)
			unhook(Current);
	}

	void playElement(int index, int frame)
	{
		if (Current != null)
			unhook(Current);
		element = index;
		AutoSpriteBase s = Current;
		if (s == null)
		{
			finish();
			return;
		}
		if (owner != null)
			owner.show(s);
		UVAnimation uv = s.GetAnim(spriteAnims[index].animName);
		// A sprite without that animation has nothing to play, so the step ends at once.
		if (uv == null)
		{
			onElementDone(s);
			return;
		}
		s.frameChanged = onFrame;
		s.animCompleted = onElementDone;
		s.PlayAnim(uv, frame);
	}

	void unhook(AutoSpriteBase s)
	{
		if (s.animCompleted == (Action<AutoSpriteBase>)onElementDone)
		{
			s.frameChanged = null;
			s.animCompleted = null;
			s.StopAnim();
		}
	}

	void onFrame(AutoSpriteBase s, int frame)
	{
		if (frameDelegate != null)
			frameDelegate(s, frame);
	}

	void onElementDone(AutoSpriteBase s)
	{
		if (!running)
			return;
		if (element + 1 < spriteAnims.Length)
			playElement(element + 1, 0);
		else if (cyclesLeft != 0)
		{
			if (cyclesLeft > 0)
				cyclesLeft--;
			playElement(0, 0);
		}
		else
			finish();
	}

	void finish()
	{
		running = false;
		if (owner != null)
			owner.animDone(this);
	}
}

public class SuperSprite : MonoBehaviour
{
	public delegate void AnimCompleteDelegate(SuperSprite sprite);

	public SuperSpriteAnim[] animations = new SuperSpriteAnim[0];

	SuperSpriteAnim curAnim;
	AutoSpriteBase currentSprite;
	AnimCompleteDelegate completeDelegate;

	/// <summary>The sprite showing the current animation (before any plays, the first animation's).</summary>
	public SpriteRoot CurrentSprite
	{
		get
		{
			if (currentSprite == null && animations.Length > 0 && animations[0].spriteAnims.Length > 0)
				return animations[0].spriteAnims[0].sprite;
			return currentSprite;
		}
	}

	void Awake()
	{
		// Without animation data the child sprites' animations are the SuperSprite's.
		if (animations.Length == 0)
			initFromSprites(new List<PackedSprite>(GetComponentsInChildren<PackedSprite>(true)));
		foreach (SuperSpriteAnim a in animations)
			a.owner = this;
	}

	/// <summary>Makes one animation (played once) of each animation of the given sprites, named after it.</summary>
	public void initFromSprites(List<PackedSprite> sprites)
	{
		if (curAnim != null)
			curAnim.Stop();
		curAnim = null;
		currentSprite = null;
		List<SuperSpriteAnim> anims = new List<SuperSpriteAnim>();
		foreach (PackedSprite s in sprites)
		{
			foreach (UVAnimation uv in s.animations)
			{
				SuperSpriteAnim a = new SuperSpriteAnim();
				a.name = uv.name;
				a.spriteAnims = new[] { new SuperSpriteAnimElement { sprite = s, animName = uv.name } };
				a.owner = this;
				anims.Add(a);
			}
		}
		animations = anims.ToArray();
	}

	public SuperSpriteAnim GetAnim(string name)
	{
		return Array.Find(animations, a => a.name == name);
	}

	public SuperSpriteAnim GetCurAnim() { return curAnim; }

	public void PlayAnim(SuperSpriteAnim anim, int frame)
	{
		if (anim == null)
			return;
		anim.owner = this;
		anim.Play(frame);
	}

	public int GetCurrentAnimationFrame()
	{
		return currentSprite != null ? currentSprite.CurrentFrame : 0;
	}

	public void PauseAnim()
	{
		if (currentSprite != null)
			currentSprite.PauseAnim();
	}

	public void UnpauseAnim()
	{
		if (currentSprite != null)
			currentSprite.UnpauseAnim();
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { completeDelegate = del; }

	internal void becomeCurrent(SuperSpriteAnim anim)
	{
		if (curAnim != null && curAnim != anim)
			curAnim.Stop();
		curAnim = anim;
	}

	/// <summary>Shows the sprite now playing and hides the one before.</summary>
	internal void show(AutoSpriteBase s)
	{
		if (currentSprite != null && currentSprite != s)
			currentSprite.Hide(true);
		currentSprite = s;
		s.Hide(false);
	}

	internal void animDone(SuperSpriteAnim anim)
	{
		if (anim == curAnim && completeDelegate != null)
			completeDelegate(this);
	}
}
