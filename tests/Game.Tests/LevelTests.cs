using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;

public class LevelTests
{
	static GameSettings settings { get { return GameSettings.instance; } }
	static StatisticsController stats { get { return StatisticsController.instance; } }

	static void RunUntil(Func<bool> done, float seconds = 60)
	{
		Assert.True(Frames.RunUntil(done, seconds));
	}

	// What the next process finds on disk.
	static StatisticsController Reloaded()
	{
		GameTest.ResetStatics(typeof(StatisticsController), typeof(ProfilesManager));
		return StatisticsController.instance;
	}

	[Fact]
	public void LevelIsPlayedToVictoryWithStarsAndSoulsSaved()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, null, new WaveSpec(5, 10, Peasant, Peasant), new WaveSpec(10, 10, Peasant, Berserker));
			Assert.Equal(100, settings.money);

			RunUntil(() => Enemies().Length == 1);
			Enemies()[0].kill();
			Assert.Equal(105, settings.money);                       // a Peasant's reward
			RunUntil(() => settings.health < 20);
			Assert.Equal(19, settings.health);                       // the second Peasant got through
			Assert.False(TheGame.instance.levelComplete);

			RunUntil(() => Enemies().Length == 2);
			Enemies()[0].kill();
			Assert.False(TheGame.instance.levelComplete);
			Enemies()[0].kill();
			Assert.Equal(122, settings.money);
			Assert.True(TheGame.instance.levelComplete);
			Assert.Equal(3, TheGame.lastMissionStarsCount);
		});
		Assert.Empty(errors);

		var saved = Reloaded();
		Assert.Equal(3, saved.levelStars("Level_2_1", 0));
		// kills 3 x 5/10, gold 122 x 5/100, health 19 x 2, stars 100 + 250 + 500, first win bonus 50, and achievements
		Assert.Equal(1 + 6 + 38 + 850 + 50 + settings.achievementsSoulsOnThisLevel[1], saved.Souls);
		Assert.Equal(3, saved.getCounterValue(StatisticsController.Counters.EnemyDie));
		Assert.Equal(1, saved.getCounterValue(StatisticsController.Counters.LiveSpend));
		Assert.Equal(1, saved.getCounterValue(StatisticsController.Counters.Wins));
		Assert.Equal(-3f, saved.easyPlayPoints);
	}
}
