/*
 * Runs game code that relies on outside libraries and checks what it produces. Each test first
 * calls GameTest.Restart to give the named classes' statics the state a new process has, then
 * builds its objects. One test copies a profile and checks what the copy keeps and how it writes
 * to JSON. One feeds a small LevelData to the level generator and checks the units each wave gets.
 * One runs the Fader with time stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameGenerator;
using UnityEngine;
using Xunit;

// The outside libraries (JsonFx, NCalc, iTween) as the game's own code uses them.
public class LibraryTests
{
	[Fact]
	public void ProfileCopyKeepsItsDataButNotItsIgnoredMembersAndBadJsonReadsAsNothing()
	{
		GameTest.Restart(typeof(TheGame));
		var profile = new ValrorioProfile { profileName = "profile0", state = ValrorioProfile.State.Removed, souls = 120,
			lastLaunchDay = new DateTime(2014, 3, 8, 21, 15, 0, DateTimeKind.Utc) };
		profile.levels.Add(new LevelRecord { ident = "Forest_1", grades = new[] { 3, 1, 0, 0, 0 } });
		profile.kills["Paladin"] = 7;
		profile.lists["Towers"] = new[] { "GunTower", "MageTower" };

		var copy = profile.copy();

		// The copy leaves profileName null, but it keeps the state, souls, launch date and
		// collections.
		Assert.Null(copy.profileName);
		Assert.Equal(ValrorioProfile.State.Removed, copy.state);
		Assert.Equal(120, copy.souls);
		Assert.Equal(profile.lastLaunchDay, copy.lastLaunchDay);
		// The date keeps its Utc kind through the copy, not only its ticks.
		Assert.Equal(DateTimeKind.Utc, copy.lastLaunchDay.Kind);
		// Worked from the single level record's grades: 3 + 1 + 0 + 0 + 0 = 4.
		Assert.Equal(4, copy.totalStars);
		Assert.Equal("Forest_1", copy.levels.Single().ident);
		Assert.Equal(7, copy.kills["Paladin"]);
		Assert.Equal(new[] { "GunTower", "MageTower" }, copy.lists["Towers"]);
		// The state enum is written as its name in quotes, not as a number.
		Assert.Contains("\"Removed\"", profile.toJson());

		// The game's JSON serializer answers a broken file with null instead of throwing.
		Assert.Null(TheGame.defaultSerializationAggregator.deserialize<ValrorioProfile>("{\"souls\": 1,"));
	}

	/// <summary>
	/// A group takes its social group's name and spawns its one unit every second.
	/// </summary>
	static UnitGroup group(string socialGroup, string unit)
	{
		return new UnitGroup { name = socialGroup, socialGroup = socialGroup, spawnInterval = 1, units = new[] { unit } };
	}

	[Fact]
	public void LevelGeneratorPicksSocialGroupsByPrioritiesItsEvaluatorComputes()
	{
		GameTest.Restart(typeof(TheGame));
		// The orcs may come in the first wave only, the undead from the second to the last.
		var level = new Level { money = 100, socialGroups = new Dictionary<string, string> {
			{ "orcs", "meldetec(1, 1, 2 * waveIndex)" }, { "undead", "meldetec(2, wavesCount, 1)" } } };
		var relations = new Dictionary<string, float> { { "orcs", 1 }, { "undead", 1 } };
		var data = new LevelData {
			groups = new List<UnitGroup> { group("orcs", "Orc"), group("undead", "Skeleton") },
			waves = new List<GameGenerator.Wave> { new GameGenerator.Wave { totalWeight = 10 }, new GameGenerator.Wave { totalWeight = 10 } },
			spawnpointGroups = new List<SpawnpointGroup> { new SpawnpointGroup { priority = 1, spawnpoints = new[] { "Spawn" } } },
			socialGroups = new List<SocialGroup> { new SocialGroup { name = "orcs", relationship = relations }, new SocialGroup { name = "undead", relationship = relations } },
			level = level,
			misc = new Misc { startTimeBonus = new Dictionary<string, int>(), boss = new string[0] } };
		var units = new[] { new Unit { name = "Orc", weight = 4 }, new Unit { name = "Skeleton", weight = 4 } };

		var generated = new LevelGenerator(data, new UnitGroupCalculator(new Locator<Unit>(units), TheGame.log),
			new PlatformRandomizer(), new Evaluator(), TheGame.log).generate();

		// Waves are indexed from 0. The first wave gets only the orcs' unit and the second only
		// the undead's, twice each.
		Assert.Equal(new[] { "Orc", "Orc" }, generated.waves[0].divisions.Single().units.Select(u => u.name));
		Assert.Equal(new[] { "Skeleton", "Skeleton" }, generated.waves[1].divisions.Single().units.Select(u => u.name));
	}

	[Fact]
	public void FaderFadesOutWhileTheGameIsPausedAndCallsBackWhenDone()
	{
		GameTest.Restart(typeof(Fader));
		var fader = GameTest.Make("Fader", typeof(MeshFilter), typeof(MeshRenderer), typeof(Fader));
		fader.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		object completed = null;
		Fader.instance.onComplete = p => completed = p;
		Fader.instance.onCompleteParameter = "MainMenu";
		// With the time scale at 0, the fade can only advance if it runs on unscaled time.
		Time.timeScale = 0;

		Fader.instance.FadeOut(0.5f);
		Frames.RunFor(0.3f);
		float alpha = Fader.instance.renderer.material.GetColor("_Color").a;
		// 0.3 s of the 0.5 s fade has passed, so alpha is partway and the callback has not run
		// yet.
		Assert.InRange(alpha, 0.3f, 0.5f);
		Assert.Null(completed);

		Frames.RunFor(0.3f);
		// After 0.6 s in all the fade has ended: alpha is 0 and the callback got
		// onCompleteParameter.
		Assert.Equal(0f, Fader.instance.renderer.material.GetColor("_Color").a);
		Assert.Equal("MainMenu", completed);
		Time.timeScale = 1;
	}
}
