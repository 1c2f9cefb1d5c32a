/*
 * Counts up a list of awards one counter at a time and then shows a total and an optional bonus.
 * startCounterAnimation takes a map from counter name to a pair where index 0 is the count to
 * reach and index 1 the reward added; it sums the rewards and starts executeCounter, whose tween
 * end calls counterComplete, which calls nextCounter, until setTotal ends the chain. A mouse press
 * while isAnimate is set stops the running tween and finishes the rest of the counters without
 * tweens. The current counter's texts, image and target values are held in fields between these
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowWithCounter : Window
{
	const string preCounterStr = "x ";
	const string preRewardStr = "= ";
	protected const float totalTranslate = -150f;
	
	public GameObject[] counters;
	public GameObject totalObject;
	public GameObject bonusObject;
	
	private string currentCounterName = string.Empty;
	private int currentCounterId;
	private SpriteText currentCounterText;
	private SpriteText currentRewardText;
	private GameObject SoulImage;
	private int totalRewardValue;
	private int currentCounterValueTo;
	private int currentSoulCount;
	private bool isAnimate_;
	protected Dictionary<string, int[]> currentAwards;
	protected int bonus;
	
	protected bool isAnimate
	{
		get{return isAnimate_;}
		set{isAnimate_ = value;}
	}
	
	public virtual void PostLeaders(int starCount)
	{
	}

	protected override void Start()
	{
		base.Start();
		if (bonusObject != null) bonusObject.SetActive(false);
	}
	
	void Update()
	{
		// isAnimate is cleared before stopping so the counters that stopAnimation chains into take
		// the instant branch of executeCounter, and so a held button does not trigger this again
		// on the next frame.
		if (isAnimate && Input.GetMouseButton(0))
		{
			isAnimate = false;
			stopAnimation();
		}
	}
	
	public void startCounterAnimation(Dictionary<string, int[]> awards, int soulsBonus = 0)
	{
		currentAwards = awards;
		foreach (KeyValuePair<string, int[]> kvp in currentAwards)
		{
			// Adds to totalRewardValue without clearing it, so every call adds its rewards to the
			// running total shown by setTotal.
			totalRewardValue += kvp.Value[1];
		}
		
		bonus = soulsBonus;
		isAnimate = true;
		// currentCounterId is not reset here; once it is past the last award, the call goes
		// straight to the total.
		if (currentCounterId >= currentAwards.Count)
		{
			setTotal();
			return;
		}
		executeCounter(currentCounterId);
	}
	
	protected virtual void executeCounter(int awardNumb)
	{
		KeyValuePair<string, int[]> kvp = getKVPbyId(currentAwards, awardNumb);
		int[] rewardValues = kvp.Value;
		string currentCounterName = kvp.Key;
		// Any key containing "Stars" shares the counter object named "Stars".
		currentCounterName = currentCounterName.Contains("Stars") ? "Stars" : currentCounterName;
		GameObject currentCounter = Array.Find(counters, obj => obj.name == currentCounterName);
		currentCounterText = currentCounter.transform.FindChild("Count").GetComponent<SpriteText>();
		currentRewardText = currentCounter.transform.FindChild("Reward").GetComponent<SpriteText>();
		SoulImage = currentCounter.transform.FindChild("SoulsImage").gameObject;
		int currentCounterValue = 0;
		// Text like "x 3" parses to 3 and the count animates from there; text that does not parse
		// counts from 0.
		if (!int.TryParse(currentCounterText.Text.Replace(preCounterStr, string.Empty), out currentCounterValue))
		{
			currentCounterValue = 0;
		}
		currentCounterValueTo = rewardValues[0];
		currentSoulCount = rewardValues[1];
		if (isAnimate)
		{
			iTween.ValueTo(gameObject, iTween.Hash("from", currentCounterValue, "to", currentCounterValueTo,"time", 1f,
			                                  	   "ignoretimescale", true, "onupdate", "textChange",
			                                  	   "oncomplete", "counterComplete", "oncompleteparams", currentSoulCount));
		}
		else
		{
			// Without animation this jumps to the target and completes at once, and
			// counterComplete continues through nextCounter, so the remaining counters finish
			// within this same call.
			textChange(currentCounterValueTo);
			counterComplete(currentSoulCount);
		}
	}
	
	void nextCounter()
	{
		currentCounterId++;
		if (currentCounterId >= currentAwards.Count)
		{
			setTotal();
			return;
		}
		executeCounter(currentCounterId);
	}
	
	void textChange(int newValue)
	{
		currentCounterText.Text = preCounterStr + newValue.ToString();
	}
	
	void counterComplete(int rewardValue)
	{
		int currentRewardValue = 0;
		if (!int.TryParse(currentRewardText.Text.Replace(preRewardStr, string.Empty), out currentRewardValue))
		{
			currentRewardValue = 0;
		}
		// The reward text is cumulative: "= 5" with a reward of 3 becomes "= 8".
		currentRewardText.Text = preRewardStr + (currentRewardValue + rewardValue).ToString();
		SoulImage.renderer.enabled = true;
		currentRewardText.gameObject.renderer.enabled = true;
		AudioManager.instance.playSound("uiSFX/uiCounter", gameObject);
		nextCounter();
	}
	
	protected virtual void setTotal()
	{
		// Shows the sum of every award's index 1 value collected by startCounterAnimation.
		SpriteText newSound = totalObject.transform.FindChild("Reward").GetComponent<SpriteText>();
		newSound.Text = totalRewardValue.ToString();
		if (bonus > 0 && bonusObject != null)
		{
			// With a bonus, the total slides 150 units left on x to make room for the bonus
			// display.
			totalObject.transform.Translate(totalTranslate, 0f, 0f);
			bonusObject.SetActive(true);
			newSound = bonusObject.transform.FindChild("Reward").GetComponent<SpriteText>();
			newSound.Text = bonus.ToString();
		}
		AudioManager.instance.playSound("uiSFX/uiCounterTotal", gameObject);
		// Clearing the flag here stops Update from reacting to further presses once everything is
		// shown.
		isAnimate = false;
	}
	
	protected virtual void stopAnimation()
	{
		// The second argument also stops tweens on child objects; the current counter is then
		// forced to its final value and completed, which carries on to the next one.
		iTween.Stop(gameObject, true);
		textChange(currentCounterValueTo);
		counterComplete(currentSoulCount);
	}
	
	/// <summary>
	/// Finds the entry at a position in the dictionary's enumeration order, the same order
	/// startCounterAnimation walks; past the end it returns an empty key with a single zero value.
	/// </summary>
	protected KeyValuePair<string, int[]> getKVPbyId(Dictionary<string, int[]> dict, int resultId)
	{
		int currentId = 0;
		foreach (KeyValuePair<string, int[]> kvp in dict)
		{
			if (currentId == resultId)
			{
				return kvp;
			}
			currentId++;
		}
		return new KeyValuePair<string, int[]>(string.Empty, new int[1]);
	}
}
