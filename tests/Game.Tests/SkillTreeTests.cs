using System;
using System.Linq;
using System.Reflection;
using TDSkillTree;
using UnityEngine;
using Xunit;

public class SkillTreeTests
{
	static readonly Type[] statics = { typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements), typeof(TheGame),
		typeof(SkillTreeController), typeof(GUI_SKTDialog), typeof(SkTBook), typeof(SkTSymbol), typeof(RecommendationSkillChecker),
		typeof(BackButton) };

	// The main menu with a profile of that many souls and stars, and the skill tree dialog as GUI_MainScene creates it.
	static StatisticsController OpenTree(int souls, int stars = 0, params string[] skills)
	{
		GameTest.Restart(statics);
		Application.LoadLevel("MainMenu");
		Frames.Run(1);
		GameTest.Make("Main Camera", typeof(Camera), typeof(InputController), typeof(Zoom)).tag = "MainCamera";
		GameTest.Make("GUI Camera", typeof(Camera)).tag = "GUICamera";
		var stat = StatisticsController.instance;
		stat.Souls = souls;
		for (int mode = 0; stars > 0; mode++, stars -= 3)
			stat.addCompletedLevel("Level_1_2", Math.Min(stars, 3), mode);
		foreach (var skill in skills)
			stat.addSkillLevel(skill);
		GUI_SKTDialog.instance.CreateDialog();
		Frames.RunFor(0.5f);
		return stat;
	}

	static SkTSymbol Symbol(string ident)
	{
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
		var stat = OpenTree(2, 1);
		var tree = SkillTreeController.instance;
		Assert.True(Symbol("guntower_damage").recommendEffect.gameObject.activeSelf);

		Buy("guntower_damage");
		Buy("guntower_critchance");

		Assert.Equal(0, stat.Souls);
		Assert.Equal(1.1f, tree.getSkillValue(Skill.GuntowerDamage), 4);
		Assert.Equal(0.05f, tree.getSkillValue(Skill.GuntowerCritchance), 4);
		Assert.False(Symbol("guntower_damage").recommendEffect.gameObject.activeSelf);
		stat.addToList(StatisticsController.Lists.Towers, "GunTower_lvl1");
		Assert.Equal(2f / 18, DifficultCalc.currentDiffValue, 4);

		GameTest.ResetStatics(statics);
		stat = StatisticsController.instance;
		Assert.Equal(0, stat.Souls);
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_damage"));
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_critchance"));
		Assert.Equal(2, stat.getCounterValue(StatisticsController.Counters.SoulSpend));
	}

	[Fact]
	public void PurchaseIsRefusedWithoutSoulsAndAtMaxLevel()
	{
		var stat = OpenTree(0, 0, "guntower_radius", "guntower_radius", "guntower_radius");
		var tree = SkillTreeController.instance;

		Buy("guntower_damage");
		Assert.False(tree.purchaseSkill("guntower_damage"));
		stat.Souls = 10;
		Assert.False(tree.purchaseSkill("guntower_radius"));

		Assert.Equal(10, stat.Souls);
		Assert.Equal(0, tree.getSkillLevel("guntower_damage"));
		Assert.Equal(3, tree.getSkillLevel("guntower_radius"));
	}

	[Fact]
	public void SecondPageStaysLockedUntilTheStarsReachItsThreshold()
	{
		var stat = OpenTree(10, 11, "guntower_damage", "guntower_critchance");

		Buy("guntower_critpower");
		Assert.Equal(0, SkillTreeController.instance.getSkillLevel("guntower_critpower"));

		stat.addCompletedLevel("Level_1_2", 3, 3);
		SkTBook.current.updateCurrentChapter();
		Buy("guntower_critpower");
		Assert.Equal(1, SkillTreeController.instance.getSkillLevel("guntower_critpower"));
		Assert.Equal(8, stat.Souls);
	}

	[Fact]
	public void ResetRefundsThePricesLessTwentyPercentRoundedUp()
	{
		var stat = OpenTree(0, 0, "guntower_damage", "guntower_damage", "guntower_damage", "guntower_speed");
		var dialog = GUI_SKTDialog.instance.transform;

		GameTest.Click(dialog.Find("GUI").Find("ResetButton").GetComponent<GUI_NinePath_Button>());
		Frames.Run(1);
		GameTest.Click(dialog.Find("GUI").Find("Menu_SkillResetNotification").Find("ResetButton").GetComponent<GUI_NinePath_Button>());

		Assert.Equal(5, stat.Souls);
		Assert.False(dialog.Find("GUI").Find("ResetButton").gameObject.activeSelf);
		GameTest.ResetStatics(statics);
		Assert.Equal(5, StatisticsController.instance.Souls);
		Assert.Empty(StatisticsController.instance.skills);
	}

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
