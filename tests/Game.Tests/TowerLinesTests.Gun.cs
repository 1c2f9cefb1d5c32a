using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The Gun family: the grenadier's splash, the sniper's reach, the spamer's slow.
public partial class TowerLinesTests
{
	// One grenadier shell hurts both Peasants walking 20 apart within its 25 radius: the one it falls on by most of
	// the 10-16 roll (twice that on a crit), the one near the edge by no less than half a roll (the Grenadier's floor)
	// or all it has left.
	// Then Peasants come 4 s apart (the lives raised so that the level lasts): with the crit-chance skill at its top
	// level (0.15) a shell of doubled damage comes within the next 80 shells, and at level 0 none of the next 10 is.
	[Theory]
	[InlineData(0, 10)]
	[InlineData(3, 80)]
	public void GrenadierShellHurtsEveryEnemyInItsRadius(int critLevel, int shells)
	{
		var errors = Errors(() =>
		{
			Built("GrenadierTower_lvl1", () => { stats.skills["guntower_critchance"] = critLevel; Lines("GrenadierTower"); },
				new WaveSpec(3, 0, Peasant, Peasant), new WaveSpec(8, 0, Enumerable.Repeat(Peasant, 50).ToArray()) { spawnInterval = 4 });
			settings.health = 100;
			RunUntil(() => Enemies().Length == 2);
			var enemies = Enemies();
			var before = enemies.Select(e => e.health).ToArray();
			RunUntil(() => enemies.Select(e => e.health).SequenceEqual(before) == false);
			Assert.All(enemies.Select((e, i) => new[] { before[i] - e.health, Mathf.Min(10 / 2, before[i]) }),
				loss => Assert.InRange(loss[0], loss[1], critLevel == 0 ? 16 : 32));

			var fired = new Dictionary<ArrowPhysics, float>();
			RunUntil(() =>
			{
				foreach (var shell in Object.FindObjectsOfType<ArrowPhysics>().Where(a => !fired.ContainsKey(a)))
					fired[shell] = shell.damage;
				return fired.Count >= shells || fired.Values.Any(d => d > 16);
			}, shells * 2.5f);
			Assert.Equal(critLevel > 0, fired.Values.Any(d => d > 16));
			Assert.All(fired.Values, d => Assert.True(d <= 16 || d >= 20 && d <= 32));
		});
		Assert.Empty(errors);
	}

	// On a spot 140 below the road, out of a gun tower's 150 range, the gun lets the Peasant walk by unhurt; the
	// sniper's 250 reaches it and its first 35-45 shot kills it.
	[Theory]
	[InlineData("GunTower", 30)]
	[InlineData("SniperTower", 0)]
	public void SniperKillsAnEnemyOutOfAGunTowersReach(string line, int health)
	{
		var far = new Vector3(40, 0, -140);
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => { Lines(line); spot.transform.position = far; }, new WaveSpec(3, 0, Peasant));
			Frames.RunFor(1.5f);
			settings.money = 1000;
			Tap(far);
			Click(TowerButton(line + "_lvl1"));
			Click(TowerButton(line + "_lvl1"));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			RunUntil(() => enemy.health < 30 || Enemies().Length == 0);
			Assert.Equal(health, enemy.health);
		});
		Assert.Empty(errors);
	}

	// With the spamer's bonus skill at level 1 (0.8) a hit that leaves the Berserker alive slows it: it walks 20 a
	// second instead of its 25.
	[Fact]
	public void SpamerHitSlowsTheEnemy()
	{
		var errors = Errors(() =>
		{
			Built("SpamerTower_lvl1", () => { stats.skills["guntower_bonusspammer"] = 1; Lines("SpamerTower"); }, new WaveSpec(3, 0, Berserker));
			RunUntil(() => Enemies().Length == 1 && Enemies()[0].health < 80);
			var enemy = Enemies()[0];
			var start = enemy.transform.position;
			Frames.RunFor(0.5f);
			Assert.InRange(Vector3.Distance(start, enemy.transform.position), 9.5f, 10.5f);
		});
		Assert.Empty(errors);
	}
}
