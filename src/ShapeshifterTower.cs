/*
 * Tower that holds its own inner Placeholder and rebuilds a random available tower on it at
 * intervals. Start creates the placeholder, filters the towers array and hides layer_0. Update
 * calls shape whenever nextShapeTime is reached, and DestroyTower undoes that setup. Range and
 * build-menu buttons come from whichever inner tower is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeshifterTower : TowerBase, BuildMenuExtender
{
	public GameObject[] towers;

	public GameObject shapeEffect;
	
	/// <summary>
	/// Starts at 0, so the first Update after Start shapes at once unless busy.
	/// </summary>
	private float nextShapeTime;

	/// <summary>
	/// Returned and replaced by reference; setSharedData swaps in the caller's dictionary without
	/// copying it.
	/// </summary>
	private Dictionary<string, object> childTowersData_ = new Dictionary<string, object>();

	private Placeholder placeholder_;

	private bool timeToShape
	{
		get
		{
			return Time.time >= nextShapeTime;
		}
	}
	
	/// <summary>
	/// Reports busy until Start has created the inner placeholder, which holds off shape.
	/// </summary>
	public override bool busy
	{
		get
		{
			if (placeholder_ != null)
			{
				return placeholder_.busy || base.busy;
			}
			
			return true;
		}
	}

	/// <summary>
	/// The range shown is that of the current inner tower, or 0 when there is none.
	/// </summary>
	public override int upgradedRange
	{
		get
		{
			if (placeholder_ != null && placeholder_.tower != null)
			{
				return placeholder_.tower.upgradedRange ;
			}
			return 0 ;
		}
	}	
	
	public void initWithTemplate(ShapeshifterTower template)
	{
		base.initWithTemplate(template);

		towers = template.towers;
        shapeEffect = template.shapeEffect;
	}
	
	public override int upgradedSellPrice
	{
		get
		{
            // Sell price is Cost times a skill multiplier, floored; with a Cost of 100 and a
            // multiplier of 0.6 it is 60.
            return Mathf.FloorToInt(this.Cost * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerBonusshapeshifter));
		}
	}
	
	public override float upgradedReloadTime
	{
		get
		{
			return this.ReloadTime * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerSpeed);
		}
	}
	
	public override int upgradedCost
	{
		get
		{
			return Mathf.FloorToInt(this.Cost * SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.BufftowerBuyprice));
		}
	}

	void Start()
	{
		placeholder_ = Placeholder.create();
		placeholder_.transform.position = transform.position;
		placeholder_.transform.parent = transform;
        placeholder_.playBuildEffects = false;

        // FindAll returns a new array, so the template's array, shared through initWithTemplate,
        // is left unfiltered.
        towers = System.Array.FindAll<GameObject>(this.towers, delegate (GameObject x) {
            return GameSettings.instance.towerIsAvailable(x.GetComponent<BuildOrder>());
        } );

		transform.FindChild("layer_0").gameObject.SetActive(false);
	}

	void Update()
	{
		if (timeToShape)
		{
			shape();	
		}
	}
	
	public override Dictionary<string, object> getSharedData() 
	{
		return childTowersData_ ;
	}
	
	public override void setSharedData( Dictionary<string, object> sharedData )
	{
		childTowersData_ = sharedData ;
	}
	
	void shape()
	{
		// The outer Placeholder is the parent's component, so this tower must sit directly under
		// one.
		var placeholder = transform.parent.GetComponent<Placeholder>() ;
		if (busy || placeholder.busy)
		{
			return;
		}
		
		// The build menu's buttons come from the inner tower that is about to be replaced, so an
		// open menu on this placeholder is closed first.
		if (GUI_BuildMenu.instance.hitObject == placeholder.transform)
		{
			GUI_BuildMenu.instance.closeMenuWithCheck();
		}

		// Next shift after upgradedReloadTime, e.g. 10 s reload shifting at 5 s schedules 15 s.
		nextShapeTime = Time.time + upgradedReloadTime;
		if (shapeEffect)
		{
			var effect = Instantiate(shapeEffect) as GameObject ;
			effect.transform.parent = transform ;
			effect.transform.localPosition = Vector3.zero ;
		}

		// Random.Range with int arguments excludes the upper bound, giving an index from 0 to
		// Length - 1; the same tower can be picked twice in a row.
		var index = Random.Range(0, towers.Length);
        TowerBase newTower = placeholder_.buildTower(towers[index], false);
        newTower.collider.enabled = false;
	}

    /// <summary>
    /// Shows layer_0 again, which Start hid, before the base teardown and the removal of the inner
    /// placeholder.
    /// </summary>
    public override void DestroyTower()
    {
        transform.FindChild("layer_0").gameObject.SetActive (true);

        base.DestroyTower();

        placeholder_.destroy();
    }

	/// <summary>
	/// Forwards to the inner tower, and returns null before Start or when that tower adds no
	/// buttons.
	/// </summary>
	public List<GuiBuildMenuButton> getExtraButtons(GUI_BuildMenu menu, Transform parent)
	{
		if (placeholder_ == null)
		{
			return null;
		}
		var bme = placeholder_.tower as BuildMenuExtender;
		if (bme != null)
		{
			return bme.getExtraButtons(menu, parent);
		}

		return null;
	}
	
	public void resetExtraButtons()
	{
		if (placeholder_ == null)
		{
			return;
		}
		var bme = placeholder_.tower as BuildMenuExtender;
		if (bme != null)
		{
			bme.resetExtraButtons();
		}
	}
}
