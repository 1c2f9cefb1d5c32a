using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object with an int state and a directional SuperSprite animation per state, the machinery
/// HumanBase has for units: each state plays "animationName_direction" and raises its frame events.
/// </summary>
public class ObjectWithState : MonoBehaviour
{
	public enum EventTypes
	{
		Fire
	};

	[Serializable]
	public class AnimationEvent
	{
		public int frame;
		public EventTypes action;

		public AnimationEvent deepCopy()
		{
			return (AnimationEvent)MemberwiseClone();
		}
	}

	[Serializable]
	public class AnimationParameters
	{
		public int state;
		public string animationName;
		public int directionsCount = 8;
		public AnimationEvent[] animationEvents = new AnimationEvent[0];

		public AnimationParameters deepCopy()
		{
			AnimationParameters copy = (AnimationParameters)MemberwiseClone();
			copy.animationEvents = animationEvents.Select(x => x.deepCopy()).ToArray();
			return copy;
		}
	}

	public AnimationParameters[] animationParameters = new AnimationParameters[0];

	protected AnimationParameters currentAnimationParameters_;
	protected int currentRotation_ = 1;
	protected int state_;
	private SuperSprite sprite_;

	public event Action<SpriteBase, int> onFrameChanged;

	public virtual SuperSprite sprite
	{
		get
		{
			if (sprite_ == null)
			{
				var child = transform.FindChild("Sprite");
				if (child != null)
					sprite_ = child.GetComponent<SuperSprite>();
			}
			return sprite_;
		}
	}

	public bool hasAnimatedCharacter
	{
		// Objects built on one shell all have the SuperSprite; only those given rotatable sprites
		// have animations in it.
		get { return sprite != null && sprite.animations.Length > 0; }
	}

	public void initWithTemplate(ObjectWithState template)
	{
		this.animationParameters = template.animationParameters.Select(x => x.deepCopy()).ToArray();
	}

	protected void Start()
	{
		if (sprite != null)
			sprite.SetAnimCompleteDelegate(new SuperSprite.AnimCompleteDelegate(this.AnimationComplete));
	}

#region Animation

	public AnimationParameters getAnimationParametersForState(int state)
	{
		for (int i = 0; i < animationParameters.Length; i++)
		{
			var item = animationParameters[i];
			if (item.state == state)
				return item;
		}
		return null;
	}

	public int State
	{
		get { return state_; }
	}

	public virtual void changeState(int value, bool dontWait = true)
	{
		if (dontWait)
			changeStateInternal(value);
		else
			scheduleOnAnimationComplete((x) =>
			{
				changeStateInternal(value);
			});
	}

	protected void changeStateInternal(int value)
	{
		state_ = value;
		currentAnimationParameters_ = getAnimationParametersForState(state_);
		OnStateChanged(state_);
	}

	protected virtual void OnStateChanged(int state)
	{
		// A state with no animation parameters, or an object without animations, only changes the
		// number.
		if (!hasAnimatedCharacter || currentAnimationParameters_ == null)
			return;
		UpdateRotation();
		PlayAnimation(currentAnimationParameters_.animationName);
	}

	protected virtual void UpdateRotation(bool invalidate = false)
	{}

	public virtual void PlayAnimation(string animationName, int frame = 0)
	{
		// Looks up the directional clip such as "Attack_3" first and falls back to the plain name
		// for clips that have a single direction.
		SuperSpriteAnim anim = sprite.GetAnim(animationName + "_" + currentRotation_);
		if (anim == null)
			anim = sprite.GetAnim(animationName);
		SuperSpriteAnim prevAnim = sprite.GetCurAnim();
		// Frame events come only from the clip that is playing.
		if (prevAnim != null)
			prevAnim.SetAnimFrameDelegate(null);
		anim.SetAnimFrameDelegate(spriteAnimFrameDelegate);
		sprite.PlayAnim(anim, frame);
	}

	public void RepeatAnimation()
	{
		PlayAnimation(currentAnimationParameters_.animationName);
	}

	private void spriteAnimFrameDelegate(SpriteBase sprite, int frame)
	{
		if (onFrameChanged != null)
			onFrameChanged(sprite, frame);
		foreach (var animationEvent in currentAnimationParameters_.animationEvents)
		{
			if (animationEvent.frame == frame)
				onAnimationEvent(animationEvent);
		}
	}

	protected Queue<Action<SuperSprite>> onAnimationCompleteScheduledActions_ = new Queue<Action<SuperSprite>>();
	protected virtual void AnimationComplete(SuperSprite sprite)
	{
		// Actions run in the order they were queued; one queued while they run also runs now.
		while (onAnimationCompleteScheduledActions_.Count > 0)
		{
			var action = onAnimationCompleteScheduledActions_.Dequeue();
			action(sprite);
		}
	}

	protected void scheduleOnAnimationComplete(Action<SuperSprite> action)
	{
		onAnimationCompleteScheduledActions_.Enqueue(action);
	}

	protected virtual void onAnimationEvent(AnimationEvent animationEvent)
	{}

#endregion
}
