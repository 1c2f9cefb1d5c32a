/*
 * Build slot that holds at most one tower at a time and animates changes to it. Building,
 * upgrading or selling sets the current tower, keeps the old one in previousTower_, and starts a
 * fade that Update advances over 1.5 seconds: Showing fades in, Hiding fades out and Changing
 * crossfades. When a fade ends, the old tower goes back to Placeholders for destruction and
 * onTowerRecycled fires. Each new build or sell first forces any running fade to finish. A ghost
 * sprite previews a tower before it is built, and shared data from each replaced tower is merged
 * and passed on to its successor.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Placeholder : MonoBehaviour
{
	public bool playBuildEffects = true;

	public enum State
	{
		Ready	= 0,
		Showing,
		Hiding,
		Changing,
	}

	private const string GhostTowerPath	= "GameObjects/GhostTower";
	private const float fadeTime = 1.5f;

	/// <summary>
	/// Merged shared data from all towers built here; it is saved and restored with the slot.
	/// </summary>
	private Dictionary<string, object> childTowersData_	= new Dictionary<string, object>();
	public event Action onTowerRecycled;
	public Action onBuildTower;
	private bool busy_;

	private TowerBase tower_;
	private TowerBase previousTower_;

	private PackedSprite towerGhost_;
	private Placeholders placeholders_;

	private State state_;
	private float fadeStartTime_;

	public bool busy
	{
		get	
		{	
			// The slot also counts as busy while the tower reports busy, which makes destroy wait
			// for it.
			bool towerBusy	= tower_ != null ? tower_.busy : false;
			return (state_ != State.Ready) || towerBusy;
		}
	}

	private void changeState(State newState)
	{
		// Every state change restarts the fade clock, so alpha starts again from 0.
		fadeStartTime_	= Time.time;
		state_ = newState;
	}

	public TowerBase tower
	{
		get	{	return tower_;	}
	}

	public bool hasTower
	{
		get	{	return tower_ != null;	}
	}

	public BuildOrder buildOrder
	{
		// Falls back to the slot's own BuildOrder when it holds no tower.
		get	{	return tower_ != null ? tower_.GetComponent<BuildOrder>() : GetComponent<BuildOrder>();	}
	}

	public static Placeholder create()
	{
		var obj		= new GameObject("Placeholder", new System.Type[]{typeof(Placeholder)});
		return obj.GetComponent<Placeholder>();
	}

	/*	--------------------------------------------------------------------------------------------
	 *	MonoBehaviour
	 *	----------------------------------------------------------------------------------------- */
	void 	Start () 
	{
		placeholders_	= Placeholders.instance;

		var ghostDef	= Resources.Load(GhostTowerPath);
		// The ghost is parented to this slot; if the resource does not come out as a GameObject,
		// no ghost is stored.
		var obj			= Instantiate(ghostDef, Vector3.zero, Quaternion.identity) as GameObject;

		if (obj != null)
		{		
			obj.transform.parent	= this.transform;
			towerGhost_				= obj.GetComponent<PackedSprite>();
		}	
	}

	public PlaceholderState saveState()
	{
		// The dictionary is copied so later builds do not change the saved state.
		var copy	= new Dictionary<string, object>(childTowersData_);
		return new PlaceholderState(tower_ != null ? tower_.name : null, copy);
	}

	public void loadState(PlaceholderState state)
	{
		// The state's dictionary is used directly rather than copied.
		childTowersData_	= state.childTowersData;
		if (state.towerName != null)
			buildTower(state.towerName, true);
		else
		{
			if (tower != null)
			{
				destroyTower(true);
			}
		}
	}

	public void showGhost(GameObject tower)
	{
		var offset	= Vector3.zero;
		// The offset of the tower's "layer_0" child is used only when the ghost has an animation
		// named after the tower.
		if (towerGhost_.GetAnim(tower.name) != null)
		{
			var o	= tower.transform.FindChild("layer_0");
			offset	= o.transform.localPosition;
		}

		showGhost(tower.name, offset);
	}

	public void showGhost(string towerName, Vector3 offset)
	{
		var	pos	= new Vector3(transform.position.x + offset.x, transform.position.y + 10, transform.position.z + offset.z);
		towerGhost_.transform.position = pos;
		if (towerGhost_.GetAnim(towerName) != null)
			towerGhost_.SetFrame(towerName, 0);

		// The current tower is hidden while the ghost is shown.
		showTower(false);
	}

	public void hideGhost()
	{
		towerGhost_.transform.position = Vector3.zero;
		showTower(true);
	}

	public void showTower(bool show = true)
	{
		if (tower_ == null)
			return;

		// Sprites are hidden by scaling them to zero, while the children of "extra" are
		// deactivated instead.
		var sprites = tower_.transform.GetComponentsInChildren<PackedSprite>();
		foreach (var sprite in sprites)
			sprite.transform.localScale = show ? Vector3.one : Vector3.zero;

		var	extra	= tower.transform.Find("extra");
		for (int x = 0; x < extra.childCount; x++)
		{
			var	child	= extra.GetChild(x);
			child.gameObject.SetActive(show);
		}
	}

	public TowerBase buildTower(string templateName, bool quick = false)
	{
		var template	= Placeholders.instance.towerByName(templateName);
		return buildTower(template, quick);
	}

	public TowerBase buildTower(GameObject template, bool quick = false)
	{
		// Completes any fade in progress so previousTower_ is free to hold the tower being
		// replaced.
		finishCurrentAction();

		var buildPosition	= new Vector3(transform.position.x, transform.position.y + GameSettings.instance.depthCorrectionStep, transform.position.z);
		var obj				= Placeholders.instance.createTower(template, buildPosition);
		obj.transform.parent= transform;

		var towerComp		= obj.GetComponent<TowerBase>();
		towerComp.quickBuild= quick;

		var asyncObj = obj.GetComponent<AsyncLoadableObject>();
		// While materials are still loading, the ghost stays visible until onMaterialsReady hides
		// it.
		if (asyncObj != null && !asyncObj.materialsReady)
			asyncObj.onMaterialsReady	+= onMaterialsReady;		
		else
			hideGhost();

		// play particle effect
		if (tower_ == null)
			playParticle(placeholders_.buildEffect, buildPosition);
		else
		{
			playParticle(placeholders_.upgradeEffect, buildPosition);
			// Keys from the outgoing tower overwrite older values, and the whole merged set is
			// passed to the new tower.
			var childData = tower_.getSharedData();
			if (childData != null)
			{
				foreach (var shared in childData)
				{
					if (childTowersData_.ContainsKey(shared.Key))
						childTowersData_[shared.Key]	= shared.Value;
					else
						childTowersData_.Add(shared.Key, shared.Value);
				}
			}

			towerComp.setSharedData(childTowersData_);
		}

		if (onBuildTower != null)
			onBuildTower();

		previousTower_ = tower_;

		tower_ 			= towerComp;
		// A first build fades in, while replacing a tower crossfades.
		changeState(previousTower_ != null ? State.Changing : State.Showing);

		return tower_;
	}

	private void playParticle(GameObject particle, Vector3 position)
	{
		if (particle != null && playBuildEffects)
			Instantiate(particle, position, particle.transform.rotation);
	}

	private void onMaterialsReady(AsyncLoadableObject sender)
	{
		// Unsubscribes so the handler runs only once for this load.
		if (sender != null)
			sender.onMaterialsReady -= onMaterialsReady;

		hideGhost();
	}

	public void destroyTower(bool quick = false)
	{
		if (tower_ == null)
			return;
		
		finishCurrentAction();

		// The effect plays at the old tower's position; the tower itself is removed when the
		// Hiding fade completes.
		playParticle(placeholders_.sellEffect, tower_.transform.position);
		
		previousTower_ = tower_;
		tower_ = null;
		
		changeState(State.Hiding);
	}

	private void finishCurrentAction()
	{
		// Jumps the current fade to full alpha and runs its completion. A Changing fade completes
		// like a show, which also removes the previous tower.
		switch (state_)
		{
		case State.Showing:
			onShowTowerUpdate(1);
			onShowTowerComplete();
			break;
		case State.Hiding:
			onHideTowerUpdate(1);
			onHideTowerComplete();
			break;
		case State.Changing:
			onChangeTowerUpdate(1);
			onShowTowerComplete();
			break;
		}

		changeState(State.Ready);
	}

	private void destroyAfterTower()
	{
		Destroy(gameObject);
		// Unsubscribes so the recycle event does not call this again.
		onTowerRecycled -= destroyAfterTower;
	}

	public void destroy()
	{
		// Waits until no fade is running and the tower is idle. With a tower, the slot is
		// destroyed only after the fade-out removes that tower; without one, it is destroyed at
		// once.
		StartCoroutine(
			doWhenReady(
				() =>
			{
				if (tower_ != null)
				{
					var comp	= tower_.GetComponent<BuildOrder>();				
					onTowerRecycled	+= destroyAfterTower;
					destroyTower();
				}
				else
					DestroyImmediate(gameObject);
			}));
	}

	private IEnumerator doWhenReady(Action action)
	{
		// Checks again once per physics step.
		while (busy)
			yield return new WaitForFixedUpdate();

		action();
	}

	private float calculateAlpha()
	{
		// For example, 0.75 seconds after a state change gives 0.5; from 1.5 seconds on, the value
		// stays at 1.
		var alpha	= (Time.time - fadeStartTime_) / fadeTime;
		return alpha > 1.0f ? 1.0f : alpha;
	}

	void	Update()
	{
		if (state_ != State.Ready)
		{
			var currentAlpha = calculateAlpha();

			switch (state_)
			{
			case State.Showing:
				onShowTowerUpdate(currentAlpha);
				// The exact comparison holds because calculateAlpha clamps to exactly 1.0.
				if (currentAlpha == 1.0f)
				{
					onShowTowerComplete();
					changeState(State.Ready);
				}
				break;
			case State.Hiding:
				onHideTowerUpdate(currentAlpha);
				if (currentAlpha == 1.0f)
				{
					onHideTowerComplete();
					changeState(State.Ready);
				}
				break;
			case State.Changing:
				onChangeTowerUpdate(currentAlpha);
				if (currentAlpha == 1.0f)
				{
					onShowTowerComplete();
					changeState(State.Ready);
				}
				break;
			}
		}
	}

	private void onHideTowerUpdate(float value)
	{
		// Needs previousTower_, which destroyTower and buildTower set before entering Hiding or
		// Changing.
		previousTower_.setAlpha(1.0f - value);
	}

	private void onHideTowerComplete()
	{
		Placeholders.instance.destroyTower(previousTower_.gameObject, false);
		previousTower_	= null;
		busy_			= false;

		// Fires after the old tower is destroyed and previousTower_ is cleared; destroy relies on
		// this to remove the slot.
		if (onTowerRecycled != null)
			onTowerRecycled();
	}

	private void onShowTowerUpdate(float alpha)
	{
		tower_.setAlpha(alpha);
	}

	private void onChangeTowerUpdate(float alpha)
	{
		tower_.setAlpha(alpha);
		previousTower_.setAlpha(1.0f - alpha);
	}

	private void onShowTowerComplete()
	{
		if (previousTower_ != null)
			onHideTowerComplete();	// remove difference between change and simple hide

		busy_= false;
	}

	/// <summary>
	/// Snapshot of a slot: the tower's name, or null when the slot is empty, plus its collected
	/// shared data.
	/// </summary>
	public class PlaceholderState
	{
		public PlaceholderState()
		{
		}

		public PlaceholderState(string towerName, Dictionary<string, object> childTowersData)
		{
			this.towerName				= towerName;
			this.childTowersData		= childTowersData;
		}

		public string towerName {get; set;}
		public Dictionary<string, object> childTowersData {get; set;}
	}
}
