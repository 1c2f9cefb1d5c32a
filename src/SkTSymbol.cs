/*
 * Displays one skill in the tree and handles its two-click purchase. The first click selects the
 * symbol and shows its hint; a second click on the same unlocked symbol buys it and plays the buy
 * effects. Selection is one static slot shared by every symbol. Populate derives the lock state,
 * writes it back into the data symbol, and fills in cost, level, icon and button wiring. SkTRow
 * then calls ShowConnector for each link.
 */
using UnityEngine;

public class SkTSymbol : MonoBehaviour
{

	bool locked_;
	public bool locked {
		get { return locked_; }
		// Setting locked swaps the icon material; a missing material leaves the current one in
		// place.
		set {
			locked_ = value;
			var icon = transform.Find("SkillIcon").gameObject;
			if (!locked_ && activeMaterial != null) {
				icon.renderer.material = activeMaterial;
			}
			if (locked_ && lockedMaterial != null) {
				icon.renderer.material = lockedMaterial;
			}

		}
	}
	public TDSkillTree.Skill skillData;
	public Material activeMaterial;
	public Material lockedMaterial;
	public GameObject BuyEffect;
	public GUI_SkilltreeEffect recommendEffect;
	bool isRecommended_;

	static SkTSymbol selectedSymbol;
	static float N_A = -1f;

	public void OnClick()
	{
		// The purchase branch runs only for the symbol an earlier click already selected, and only
		// while it is unlocked.
		if (selectedSymbol == this && !selectedSymbol.locked) {
			changeSelect(selectedSymbol, false);
			SkillTreeController.instance.purchaseSkill(skillData);
			SkTBook.current.hideSelections();

			if (recommendEffect != null) {
				recommendEffect.pauseEffect();
			}

			if (BuyEffect != null) {
				Utils.applyToAllObjectsRecursively(BuyEffect.transform, (obj) =>
				{
					var particleSysytem = obj.GetComponent<ParticleSystem>();
					if (particleSysytem) {
						particleSysytem.Play();
					}
				}
				);
			}
		} else {
			if (selectedSymbol != null) {
				// close other selected
				SkTBook.current.hideSelections();
			}
			selectedSymbol = this;
			changeSelect(selectedSymbol, true);
		}

	}

	static void changeSelect(SkTSymbol symbol, bool select)
	{
		if (symbol == null) {
			return;
		}

		var icon = symbol.transform.FindChild("SkillIcon").gameObject;
		var button = symbol.transform.FindChild("Button").gameObject;
		var level = symbol.transform.FindChild("LevelPanel").gameObject;
		int skill_level = SkillTreeController.instance.getSkillLevel(symbol.skillData.ident);

		// Only a buyable symbol (unlocked and below maxLevel) swaps its icon for the buy button.
		// Otherwise the selection is dropped, so the next click selects again instead of buying,
		// but the hint below is still shown.
		if (!symbol.locked && skill_level < symbol.skillData.maxLevel) {
			icon.renderer.enabled = !select;
			button.renderer.enabled = select;
			// The level panel is toggled only after a level is bought, because setSkillLevel keeps
			// it hidden at level 0.
			if (skill_level > 0) {
				level.SetActive(!select);
			}
		} else {
			selectedSymbol = null;
		}

		if (select) {
			SkTBook.current.skillTreeHint.showHint(string.Format("[{0}/Name]", symbol.skillData.ident), string.Format("[{0}/Description]", symbol.skillData.ident), symbol.transform);
		}
	}

	PackedSprite[] _connectors;

	PackedSprite[] connectors {
		get {
			if (_connectors == null) {
				// The array order Top, Middle, Bottom matches the SymbolConnector values 0, 1, 2,
				// which ShowConnector uses as indices. The arms are looked up once and then
				// cached.
				var names = new string[] { "Top", "Middle", "Bottom" };
				_connectors = new PackedSprite[names.Length];
				for (int i = 0; i < names.Length; i++) {
					var child = transform.Find("Arm_" + names[i]);
					var arm = child.gameObject.GetComponent<PackedSprite>();
					_connectors[i] = arm;
				}
			}
			return _connectors;
		}
	}

	public enum SymbolConnector
	{
		Top = 0, Middle = 1, Bottom = 2
	}

	public void Populate(TDSkillTree.Symbol symbolData, bool isRoot, bool lockedRow = false)
	{
		skillData = SkillTreeController.instance.getSkill(symbolData.name);

		var currentUpgradeCost = SkillTreeController.instance.getSkillUpgradeCost(skillData.ident);

		// Example: a root symbol whose data says locked, on an unlocked page, with 100 souls
		// against a cost of 60 ends unlocked. A non-root data lock, a locked row or too few souls
		// would each lock it.
		locked = (symbolData.locked && !isRoot) || lockedRow || (StatisticsController.instance.Souls < currentUpgradeCost);
		// This is written back so buildConnections and the views of later rows see the final
		// state, including the souls check.
		symbolData.locked = locked;

		HideAllConnectors();

		setSkillPicture(symbolData.type);

		var button = transform.Find("Button").gameObject;
		var buttonController = button.GetComponent<UIButton>();
		buttonController.GetComponent<UIButton>().scriptWithMethodToInvoke = this;
		buttonController.GetComponent<UIButton>().methodToInvoke = "OnClick";

		if (skillData != null) {
			int level = SkillTreeController.instance.getSkillLevel(skillData.ident);

			setSkillCost(currentUpgradeCost);
			setSkillLevel(level);

			{
				if (RecommendationSkillChecker.checkSkill(skillData.ident) && Application.loadedLevelName == "MainMenu") {
					if (recommendEffect != null) {
						recommendEffect.playEffect();
					}
				} else if (recommendEffect != null) {
					recommendEffect.pauseEffect();
				}
			}

		} else {
			setSkillLevel(N_A);
			setSkillCost(N_A);
		}

	}

	void setSkillCost(float cost)
	{
		var backgroundCost = transform.Find("CostPanel").GetComponent<PackedSprite>();
		var costLabel = backgroundCost.transform.Find("CostLabel").gameObject.GetComponent<SpriteText>();

		// N_A (-1) shows "N/A". A cost of 0, which getSkillUpgradeCost returns at max level, hides
		// the panel. Other costs are truncated, e.g. 149.7 shows "149".
		if (cost == N_A) {
			backgroundCost.gameObject.SetActive(true);
			costLabel.text = "N/A";
		}
		else if(cost == 0f) {
			backgroundCost.gameObject.SetActive(false);
		}
		else {
			backgroundCost.gameObject.SetActive(true);
			costLabel.Text = ((int)cost).ToString("0");
		}

		backgroundCost.SetFrame(locked ? 0 : 1, 1);
	}

	void setSkillLevel(float level)
	{
		var backgroundLevel = Utils.bindObject<PackedSprite>("LevelPanel", transform);
		var backgroundLevelLabel = Utils.bindObject<SpriteText>("LevelLabel", backgroundLevel.transform);
		var backgroundSold = Utils.bindObject<PackedSprite>("Background_Sold", transform);
		var backgroundUnSold = Utils.bindObject<PackedSprite>("Background_Unsold", transform);

		int skillLevel = SkillTreeController.instance.getSkillLevel(skillData.ident);

		// The sold background and level panel follow the stored level; the level argument only
		// sets the label text.
		backgroundSold.gameObject.SetActive(skillLevel > 0);
		backgroundUnSold.SetFrame(locked ? 0 : 1, 0);
		backgroundLevel.gameObject.SetActive(skillLevel > 0);
		backgroundLevelLabel.Text = level.ToString();
	}

	public void HideAllConnectors()
	{
		foreach (var connector in connectors) {
			connector.gameObject.SetActive(false);
		}
	}

	public void ShowConnector(SymbolConnector id, bool nextSymbolIsLocked)
	{
		var arm = connectors[(int)id];
		arm.gameObject.SetActive(true);
		// Arm frame: 0 when both ends are unlocked, 2 when both are locked, and 1 when only one
		// is.
		arm.SetFrame(locked == nextSymbolIsLocked ? (locked ? 2 : 0) : 1, 0);
	}

	void setSkillPicture(string skillType)
	{
		var pictureObj = Utils.bindObject<PackedSprite>("SkillIcon", transform);
		// The icon animation is looked up by skill ident; without a match the icon keeps what it
		// already showed.
		var anim = pictureObj.GetAnim(skillData.ident);
		if (anim != null) {
			pictureObj.PlayAnim(anim, 0);
		}
	}


	/// <summary>
	/// Clears the current selection's visuals and empties the shared slot.
	/// </summary>
	public static void removeSelection()
	{
		changeSelect(selectedSymbol, false);
		selectedSymbol = null;
	}
}
