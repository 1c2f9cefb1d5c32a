using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// The mortar family: the artillery, the lightning and the napalm lines.
public partial class TowerLinesTests
{
	// The artillery aims at no enemy: its shells fall on its point, the first road 50 from it (down and right), and hurt
	// only the Peasants within their 30 there; its button and a tap on the road move the point, and the next shells
	// hurt only those at the new point.
	[Fact]
	public void ArtilleryShellsHurtTheEnemiesAtItsPointOnly()
	{
		var errors = Errors(() =>
		{
			Built("ArtilleryTower_lvl1", () => Lines("ArtilleryTower"), new WaveSpec(3, 0, Enumerable.Repeat(Peasant, 15).ToArray()));
			// Where the enemies stand as they lose health over these seconds.
			List<Vector3> HurtAt(float seconds)
			{
				var at = new List<Vector3>();
				for (var end = Time.time + seconds; Time.time < end; )
				{
					var health = Enemies().ToDictionary(e => e, e => e.health);
					Frames.Run(1);
					at.AddRange(health.Where(h => h.Key.health < h.Value).Select(h => h.Key.transform.position));
				}
				return at;
			}
			var found = Spot + Quaternion.Euler(0, 135, 0) * Vector3.forward * 50;
			var hurt = HurtAt(5);
			Assert.NotEmpty(hurt);
			Assert.All(hurt, p => Assert.InRange(Vector3.Distance(p, found), 0, 31));

			Tap(Spot);
			Click(RallyButton());
			Press(new Vector3(20, 0, 0));
			hurt = HurtAt(6);
			Assert.NotEmpty(hurt);
			Assert.All(hurt, p => Assert.InRange(Vector3.Distance(p, new Vector3(20, 0, 0)), 0, 31));
		});
		Assert.Empty(errors);
	}

	// The road starts 160 back, out of the tower's reach. A bolt hits its target for the full 20, jumps to the nearest
	// Berserker not yet hit for 10 and on to the next for 5, and stops after its three steps though a fourth walks as
	// near; its three flashes go out by themselves. In the next wave the Berserkers walk 50 apart: the bolt strikes the
	// first as it comes in reach, and its first jump, from that one, reaches the one behind.
	[Fact]
	public void LightningChainsToTheNearestEnemiesAtHalfTheDamageEachJump()
	{
		var errors = Errors(() =>
		{
			Built("LightningTower_lvl1", () => { Lines("LightningTower"); GameObject.Find("Waypoint_1").transform.position = new Vector3(-160, 0, 0); },
				new WaveSpec(3, 0, Berserker, Berserker, Berserker, Berserker, Berserker), new WaveSpec(20, 0, Berserker, Berserker) { spawnInterval = 2 });
			// What each enemy lost to the first bolt that hurts one while at least this many walk.
			IEnumerable<int> Struck(int walking)
			{
				Dictionary<EnemyBase, int> before = null;
				RunUntil(() =>
				{
					if (before != null && before.Count >= walking && before.Any(b => b.Key.health < b.Value))
						return true;
					before = Enemies().ToDictionary(e => e, e => e.health);
					return false;
				});
				return before.Select(b => b.Value - b.Key.health).OrderByDescending(d => d);
			}
			Assert.Equal(new[] { 20, 10, 5, 0 }, Struck(4).Take(4));
			Assert.Equal(3, spot.tower.GetComponentsInChildren<ParticleSystem>().Length);
			Frames.RunFor(1.1f);
			Assert.Empty(spot.tower.GetComponentsInChildren<ParticleSystem>());

			RunUntil(() => Enemies().Length == 0);
			Assert.Equal(new[] { 20, 10 }, Struck(2).Take(2));
		});
		Assert.Empty(errors);
	}

	// The shell's fire burns the Peasant that walks into it after the shell has landed; with the tower sold, the fire
	// goes out after its 3 s and takes itself away, and the next wave's Peasant walks over its place unburnt.
	[Fact]
	public void NapalmFireBurnsTheEnemiesInItUntilItGoesOut()
	{
		var errors = Errors(() =>
		{
			Built("NapalmTower_lvl1", () => Lines("NapalmTower"), new WaveSpec(3, 0, Peasant, Peasant), new WaveSpec(6, 0, Peasant));
			GameObject fire = null;
			RunUntil(() => (fire = GameObject.Find("NapalmFire(Clone)")) != null);
			var lit = Time.time;
			var place = fire.transform.position;
			Tap(Spot);
			Click(SellButton());
			Click(SellButton());
			var second = Enemies().OrderBy(e => e.transform.position.x).First();
			Assert.True(second.ContainsBuff(HumanEffect.EffectType.NapalmEffect));
			Assert.True(second.health < 30);

			RunUntil(() => fire == null, 4);
			Assert.InRange(Time.time - lit, 3, 3.6f);
			RunUntil(() => Enemies().Length == 1 && Enemies()[0] != second);
			var third = Enemies()[0];
			RunUntil(() => third.transform.position.x > place.x + 30);
			Assert.Equal(30, third.health);
		});
		Assert.Empty(errors);
	}
}
