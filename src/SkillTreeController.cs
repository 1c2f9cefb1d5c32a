/*
 * Holds the skill-tree configuration and player skill levels behind a lazily created singleton.
 * The first access wires in the statistics store and game mode, then loads the tree layout and
 * skill table from JSON text assets. Lookups scan the loaded lists linearly, levels come from the
 * statistics store, and prices scale by the game mode's multiplier. purchaseSkill ties these
 * together, then saves and notifies the book.
 */
using UnityEngine;
using System.Linq;
using TDSkillTree;
using JsonFx.Json;

public class SkillTreeController
{

	static SkillTreeController _instance;


	IGameMode gameMode_;

	public Book bookData;
	public SkillsDatabase skills;
	IStatisticsController statisticsController_;

	SkillTreeController(IStatisticsController statisticsController, IGameMode gameMode)
	{
		statisticsController_ = statisticsController;
		gameMode_ = gameMode;
	}

	public static SkillTreeController instance
	{
		get {
			if (_instance == null) {
				// Both configuration files load on this first access, before the instance is
				// returned.
				_instance = new SkillTreeController(StatisticsController.instance, TheGame.gameMode);
				_instance.setupTreeStructure();
				_instance.setupSkillsInfo();
			}
			return _instance;
		}
	}

	public void setupTreeStructure()
	{
		var textAsset = (TextAsset)Resources.Load("SkillTree/Skill Trees Configuration");

		bookData = JsonReader.Deserialize<Book>(textAsset.text);
	}

	public void setupSkillsInfo()
	{
		var textAsset = (TextAsset)Resources.Load("SkillTree/Skills Configuration");

		skills = JsonReader.Deserialize<SkillsDatabase>(textAsset.text);		
	}

	public int getChapterBySkill(Skill skill)
	{
		if (skill == null) {
			throw new System.Exception("Error: skill is null");
		}

		// The returned index counts chapters in book order. A null skill, or a skill found on no
		// page, throws.
		int chapterIndex = 0;
		foreach (var chapter in bookData.chapters) {
			foreach (var page in chapter.pages) {
				foreach (var row in page.rows) {
					foreach (var symbol in row) {
						if (symbol != null) {
							if (symbol.name == skill.ident) {
								return chapterIndex;
							}
						}
					}
				}
			}
			chapterIndex++;
		}

		throw new System.Exception("Error: skill has no chapter!");
	}

	/// <summary>
	/// Get skill by identifier
	/// </summary>
	public Skill getSkill(string ident)
	{
		foreach (var skill in skills.skills) {
			if (skill.ident == ident) {
				return skill;
			}
		}
		return null;
	}

	/// <summary>
	/// Return skill's featured value depending on current level.
	/// </summary>
	public float getSkillValue(string ident)
	{
		var skill = getSkill(ident);
		if (skill != null) {
			var level = getSkillLevel(ident);
			return skill.getValueForLevel(level);
		}
		return 0f;
	}

	/// <summary>
	/// Return skill value for the next level
	/// </summary>
	public float getSkillValueForNextLevel(string ident)
	{
		var skill = getSkill(ident);
		if (skill != null) {
			var level = getSkillLevel(ident) + 1;
			// The level is clamped, so a maxed skill reports its max-level value, e.g. maxLevel 3
			// at level 3 still evaluates level 3.
			if (level > skill.maxLevel) {
				level = skill.maxLevel;
			}
			return skill.getValueForLevel(level);
		}
		return 0f;
	}

	/// <summary>
	/// Return current player skill level
	/// </summary>
	public int getSkillLevel(string ident)
	{
		var level = 0;
		// TryGetValue leaves 0 when the ident has no entry, so an unbought skill reports level 0.
		statisticsController_.skills.TryGetValue(ident, out level);
		return level;
	}

	/// <summary>
	/// Return skill upgrade cost
	/// </summary>
	public float getSkillUpgradeCost(string ident)
	{
		var skill = getSkill(ident);

		if (skill == null) {
			return 0f;
		}

		int currentLevel = getSkillLevel(ident);

		if (skill.maxLevel <= currentLevel) {
			return 0f;
		}

		// The price is taken at the current level, e.g. a linear price [100, 50] at level 2 with
		// multiplier 1.5 gives (100 + 100) * 1.5 = 300.
		return skill.getPriceForLevel(currentLevel) * gameMode_.skillPriceMultiplier;
	}

	public bool purchaseSkill(Skill skill)
	{
		return purchaseSkill(skill.ident);
	}

	/// <summary>
	/// Try to manage skill. If player has enough money it raising skill's level and substract cost from *Souls* balance.
	/// </summary>
	public bool purchaseSkill(string ident)
	{
		var skill = getSkill(ident);

		if (skill == null) {
			return false;
		}
		var level = getSkillLevel(ident);

		if (skill.maxLevel <= level) {
			// reached max level
			return false;
		}

		// The cost is truncated to int here, so 300.9 charges 300.
		int skillCost = (int)getSkillUpgradeCost(ident);

		if (statisticsController_.Souls < skillCost) {
			Debug.Log((skillCost) + " gold required, you've got " + StatisticsController.instance.Souls);
			return false;
		}
		// Steps run in this order: the level is raised, souls are deducted, statistics are sent
		// with the pre-purchase level, storage is saved, and only then is the book told.
		statisticsController_.addSkillLevel(ident);
		// substract balance
		statisticsController_.Souls -= skillCost;

		stat_SoulsSpent(skillCost);

		if (Application.loadedLevelName == "MainMenu") {
			// skill purchase on main menu
			OnlineStat_BuySkillMenu(ident, level, skillCost);
		}
		else {
			// skill purchase in game
			OnlineStat_BuySkillInGame(ident, level, skillCost);
		}

		statisticsController_.saveStorage();

		SkTBook.current.onPurchase(skill);
		return true;
	}

	/// <summary>
	/// The statistics hooks are protected virtual, so a subclass can replace them.
	/// </summary>
	protected virtual void stat_SoulsSpent(int amount)
	{
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulSpend, amount);
	}

	protected virtual void OnlineStat_BuySkillInGame(string ident, int level, int cost)
	{
		Stat.instance.sendEvent(new StatEvent("skill.buy.ingame", GameSettings.instance.levelIndex, ident, level, null, WavesManager.instance.waveToShow, cost, true));
	}

	protected virtual void OnlineStat_BuySkillMenu(string ident, int level, int cost)
	{
		Stat.instance.sendEvent(new StatEvent("skill.buy.menu", -1, ident, level, null, null, cost, true));
	}

	/// <summary>
	/// Return last unlocked chapter index_
	/// </summary>
	public int lastUnlocked {
		get {
			var total = statisticsController_.TotalStars;
			var i = 0;
			// Returns the index of the last threshold reached. With thresholds [0, 10, 30], 15
			// stars gives 1 and 40 stars gives 3 (the count). Stars below the first threshold give
			// -1.
			for (; i < bookData.tresholds.Count; i++) {
				if (total < bookData.tresholds[i]) {
					return i - 1;
				}
			}
			return i;
		}
	}

	public void resetAllSkills()
	{
		SkTBook.current.updateCurrentChapter();
	}

	public int getSkillsOverallPrice()
	{
		var allSkills = StatisticsController.instance.skills;
		Skill skillData = null;
		var overallPrice = 0;

		foreach (var skillLevel in allSkills) {
			skillData = getSkill(skillLevel.Key);
			// Adds the price of each level already bought (levels 0 to level - 1), each truncated
			// to int after the multiplier.
			for (int i = 0; i < skillLevel.Value; i++) {
				overallPrice += (int)(skillData.price.calculate(i) * gameMode_.skillPriceMultiplier);
			}
		}

		return overallPrice;
	}
}
