/*
 * Opens the skill tree from the main menu or from a level's pause menu, and checks purchases,
 * refusals, the star-locked second page, reset refunds and persistence across a simulated restart.
 * Profile writes souls, star completions and skill levels straight into StatisticsController
 * before the tree opens, so the tree sees them as the result of earlier play. Every test waits
 * through Opened before its first tap. A restart is simulated by resetting the types in saved,
 * after which the checks read the reloaded singletons. A final theory checks each Function kind's
 * value at a given level on its own.
 */
using System;
using System.Linq;
using TDSkillTree;
using UnityEngine;
using Xunit;

public class SkillTreeTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so any level scene a
	/// test opened is closed before the next test runs.
	/// </summary>
	public void Dispose() { LevelScene.Close(); }

	// What the next start reads.
	static readonly Type[] saved = { typeof(StatisticsController), typeof(ProfilesManager), typeof(SkillTreeController) };

	// The profile's souls, stars and skills, as earlier play left them.
	static StatisticsController Profile(int souls, int stars, string[] skills)
	{
		var stat = StatisticsController.instance;
		stat.Souls = souls;
		// Stars are spread at 3 per mode on Level_1_2. For example, 11 stars give modes 0 to 2
		// three each and mode 3 two: stars runs 11, 8, 5, 2, and then -1 ends the loop.
		for (int mode = 0; stars > 0; mode++, stars -= 3)
			stat.addCompletedLevel("Level_1_2", Math.Min(stars, 3), mode);
		// Each entry raises that skill by one level, so a name repeated three times gives level 3.
		foreach (var skill in skills)
			stat.addSkillLevel(skill);
		return stat;
	}

	// The tree opens once its art has loaded, and the fade ends.
	static void Opened()
	{
		MenuTests.RunUntil(() => GUI_SKTDialog.instance.isDialogOpened);
		Frames.RunFor(1);
	}

	// The main menu's upgrade button (GUI_MainScene.Skilltree) opens the tree for a profile of that many souls and stars.
	static StatisticsController OpenTree(int souls, int stars = 0, params string[] skills)
	{
		var menu = MenuTests.Menu();
		var stat = Profile(souls, stars, skills);
		menu.Skilltree();
		Opened();
		return stat;
	}

	static SkTSymbol Symbol(string ident)
	{
		// Returns the first symbol in the scene whose skill ident matches, and throws if the tree
		// has none.
		return UnityEngine.Object.FindObjectsOfType<SkTSymbol>().First(s => s.skillData.ident == ident);
	}

	// The player taps the symbol: the first tap selects it, the second buys.
	static void Buy(string ident)
	{
		for (int i = 0; i < 2; i++)
			Symbol(ident).transform.Find("Button").GetComponent<UIButton>().SimulateClick();
	}

	[Fact]
	public void BuyingSkillsSpendsSoulsRaisesLevelsAndValuesAndIsSaved()
	{
		// Two souls and one star are exactly enough for the two purchases below: each costs one
		// soul, leaving 0 and a SoulSpend count of 2.
		var stat = OpenTree(2, 1);
		var tree = SkillTreeController.instance;
		Assert.True(Symbol("guntower_damage").recommendEffect.gameObject.activeSelf);

		var button = Symbol("guntower_damage").transform.Find("Button").GetComponent<UIButton>();
		button.SimulateClick();                 // the first tap shows its hint, the second buys
		Assert.Equal("Crossbowmendealmoredamage.", string.Concat(SkTBook.current.skillTreeHint.outputObject.GetComponentsInChildren<SpriteText>().Select(t => t.Text)).Replace(" ", ""));
		button.SimulateClick();
		Buy("guntower_critchance");

		Assert.Equal(0, stat.Souls);
		// After one level each, damage becomes a 1.1 multiplier and crit chance 0.05, compared to
		// 4 decimal places.
		Assert.Equal(1.1f, tree.getSkillValue(Skill.GuntowerDamage), 4);
		Assert.Equal(0.05f, tree.getSkillValue(Skill.GuntowerCritchance), 4);
		Assert.False(Symbol("guntower_damage").recommendEffect.gameObject.activeSelf);
		stat.addToList(StatisticsController.Lists.Towers, "GunTower_lvl1");
		Assert.Equal(2f / 18, DifficultCalc.currentDiffValue, 4);

		// Simulated restart: the bought levels, the remaining souls and the souls spent must all
		// survive it.
		GameTest.ResetStatics(saved);
		stat = StatisticsController.instance;
		Assert.Equal(0, stat.Souls);
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_damage"));
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_critchance"));
		Assert.Equal(2, stat.getCounterValue(StatisticsController.Counters.SoulSpend));
	}

	[Fact]
	public void PurchaseIsRefusedWithoutSoulsAndAtMaxLevel()
	{
		// There are no souls and radius already has three levels, so both purchases below are
		// refused.
		var stat = OpenTree(0, 0, "guntower_radius", "guntower_radius", "guntower_radius");
		var tree = SkillTreeController.instance;

		Buy("guntower_damage");
		// Even with souls available radius is refused, so level 3 is its ceiling and the 10 souls
		// stay untouched.
		stat.Souls = 10;
		Buy("guntower_radius");

		Assert.Equal(10, stat.Souls);
		Assert.Equal(0, tree.getSkillLevel("guntower_damage"));
		Assert.Equal(3, tree.getSkillLevel("guntower_radius"));
	}

	// The tree shows the stars as they are when it opens: back closes it, and stars won meanwhile open the page.
	[Fact]
	public void SecondPageStaysLockedUntilTheStarsReachItsThreshold()
	{
		// Gives 11 stars (3, 3, 3, 2 across modes) and buys the two first-page skills.
		var stat = OpenTree(10, 11, "guntower_damage", "guntower_critchance");

		Buy("guntower_critpower");
		Assert.Equal(0, SkillTreeController.instance.getSkillLevel("guntower_critpower"));

		Input.SimulateKeyDown(KeyCode.Escape);
		MenuTests.RunUntil(() => !GUI_SKTDialog.instance.isDialogOpened && GUI_MainScene.instance.mapObjs.activeSelf);
		// Raising mode 3 from 2 to 3 stars brings the total to 12, which unlocks the page on the
		// next opening. critpower then costs 2 of the 10 souls.
		stat.addCompletedLevel("Level_1_2", 3, 3);
		GUI_MainScene.instance.Skilltree();
		Opened();
		Buy("guntower_critpower");
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_critpower"));
		Assert.Equal(8, stat.Souls);
	}

	// In a level the pause menu's upgrade button opens the tree (GUI_InGame.showSkilltree).
	[Fact]
	public void ResetRefundsThePricesLessTwentyPercentRoundedUp()
	{
		LevelScene.Open("Level_2_1", 20, null, new LevelScene.WaveSpec(60, 0, LevelScene.Peasant));
		// The tree's static instances are cleared so this opening builds them fresh inside the
		// level.
		GameTest.ResetStatics(typeof(GUI_SKTDialog), typeof(SkTBook), typeof(SkTSymbol), typeof(RecommendationSkillChecker));
		var stat = Profile(0, 0, new[] { "guntower_damage", "guntower_damage", "guntower_damage", "guntower_speed" });
		GameObject.Find("ButtonUpgrade").GetComponent<UIButton>().SimulateClick();
		Opened();
		var dialog = GUI_SKTDialog.instance.transform;

		// The first reset button only brings up the confirmation; the notification's own reset
		// button performs the reset.
		GameTest.Click(dialog.Find("GUI").Find("ResetButton"));
		Frames.Run(1);
		GameTest.Click(dialog.Find("GUI").Find("Menu_SkillResetNotification").Find("ResetButton"));

		// Three damage levels and one speed level refund 5 souls in total, and afterwards the
		// reset button is hidden.
		Assert.Equal(5, stat.Souls);
		Assert.False(dialog.Find("GUI").Find("ResetButton").gameObject.activeSelf);
		// After a restart the refund is still there and the profile has no skills.
		GameTest.ResetStatics(saved);
		Assert.Equal(5, StatisticsController.instance.Souls);
		Assert.Empty(StatisticsController.instance.skills);
	}

	/// <summary>
	/// Worked rows: parabola with 10 and 2 at level 3 gives 28, matching 10 + 2×3². Linear with 1
	/// and 0.5 at level 4 gives 3, matching 1 + 0.5×4. Galvovan is checked at levels 0 and 3.
	/// </summary>
	[Theory]
	[InlineData("parabola", new[] { 10f, 2f }, 3, 28f)]
	[InlineData("hyperbola", new[] { 1f, 6f }, 3, 3f)]
	[InlineData("linear", new[] { 1f, 0.5f }, 4, 3f)]
	[InlineData("sqrt", new[] { 1f, 2f }, 4, 5f)]
	[InlineData("galvovan", new[] { 5f, 20f, 10f }, 0, 5f)]
	[InlineData("galvovan", new[] { 5f, 20f, 10f }, 3, 40f)]
	public void FunctionKindsGiveTheirValueAtALevel(string kind, float[] parameters, int level, float expected)
	{
		Assert.Equal(expected, new Function { function = kind, parameters = parameters }.calculate(level), 4);
	}
}
