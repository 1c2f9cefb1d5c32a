using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// Landmarks that act through triggers: the fire river, the frozen river, the blizzard, the prison gate.
public class LandmarksTests : IDisposable
{
	public void Dispose() { Close(); }

	// A trigger zone of the scene: a box of that size there, its components' fields set up before it wakes.
	static GameObject Zone(string name, Vector3 position, Vector3 size, params Type[] components)
	{
		return Zone(name, position, size, null, components);
	}
	internal static GameObject Zone(string name, Vector3 position, Vector3 size, Action<GameObject> setup, params Type[] components)
	{
		return Make(name, go =>
		{
			Box(go, position, size);
			go.GetComponent<BoxCollider>().isTrigger = true;
			if (setup != null)
				setup(go);
		}, components);
	}

	// The oil river of Level_2_2 across the path's first leg (x 25 to 35), lit by its landmark for 10 s, 15 magic damage a second.
	static void FireRiver()
	{
		var river = Zone("FireRiver", new Vector3(30, 0, 0), new Vector3(10, 10, 60), typeof(Firewall)).GetComponent<Firewall>();
		var fire = Make("LM_Firewall", go =>
		{
			var ability = go.GetComponent<LM_Firewall>();
			ability.landmarkAbilityCost = 50;
			ability.damage = new DamageRange(15, 15);
			ability.type = HumanBase.DamageType.Magic;
			ability.firewallObject = river;
		}, typeof(LM_Firewall));
		UnitsTests.MakeLandmark(typeof(Landmark_Desert_2_1), 20, fire);
	}

	// Each enemy is burnt on entering the river and once more a second later, before it wades out 1.5 s after it came
	// in: the Berserker walks through, the Peasant dies in the river (its contact ends without an exit); the landmark
	// counts both.
	[Fact]
	public void FireRiverBurnsTheEnemiesWalkingThroughAndCountsThem()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, FireRiver, new WaveSpec(3, 0, Berserker, Peasant), new WaveSpec(100, 0, Peasant));
			Frames.RunFor(1.5f);
			Cast();
			RunUntil(() => Enemies().Length == 2);
			var enemies = Enemies();
			RunUntil(() => enemies[0].transform.position.x > 50, 5);
			Assert.Equal(50, enemies[0].health);
			Assert.False(enemies[0].ContainsBuff(HumanEffect.EffectType.LMFirewallEffect));
			RunUntil(() => enemies[1].health == 0, 1);
			Assert.InRange(enemies[1].transform.position.x, 25, 40);
			RunUntil(() => !enemies[1]);   // the corpse fades and its shell goes back to the pool
			Assert.Equal(2, stats.getCounterValue(StatisticsController.Counters.FireRiverDamage));
		});
		Assert.Empty(errors);
	}

	// The river of Level_3_1 across the path's first leg, which its landmark freezes for 5 s.
	static void IceRiver()
	{
		var river = Zone("River", new Vector3(30, 0, 0), new Vector3(10, 10, 60), typeof(Waterwalk));
		var ice = Make("LM_Ice", go =>
		{
			go.GetComponent<LM_Ice>().landmarkAbilityCost = 50;
			go.GetComponent<LM_Ice>().duration = 5;
			go.GetComponent<LM_Ice>().river = river;
		}, typeof(LM_Ice));
		UnitsTests.MakeLandmark(typeof(Landmark_Frostland_3_1), 20, ice).GetComponent<Landmark_Frostland_3_1>().frozenLayer =
			Make("FrozenLayer", go => go.renderer.material = new Material(Shader.Find("Unlit/Transparent")), typeof(MeshRenderer));
	}

	// The freeze holds the enemy wading in the river where it stands for 5 s, not the one that has waded out.
	[Fact]
	public void FrozenRiverHoldsTheEnemyWadingInItForItsTime()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, IceRiver, new WaveSpec(1, 0, Peasant, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 2 && Enemies().Max(e => e.transform.position.x) > 46);
			var enemies = Enemies().OrderByDescending(e => e.transform.position.x).ToArray();
			Assert.Equal(new[] { false, true }, enemies.Select(e => e.ContainsBuff(HumanEffect.EffectType.WaterEffect)));
			Cast();
			Assert.Equal(new[] { false, true }, enemies.Select(e => e.isParalyze));
			var at = enemies[1].transform.position;
			Frames.RunFor(4.9f);
			Assert.Equal(at, enemies[1].transform.position);
			Frames.RunFor(0.5f);
			Assert.False(enemies[1].isParalyze);
			Assert.True(enemies[1].transform.position.x > at.x);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.FreezeRiver));
		});
		Assert.Empty(errors);
	}

	static readonly Vector3 SpotA = new Vector3(20, 0, 40), SpotB = new Vector3(60, 0, 40);

	// The blizzard of Level_3_2: two build spots, a snowdrift on the road, and the storm every 10 s for 10 s.
	static void Blizzard()
	{
		BuildSpot("Placeholder_1", SpotA);
		BuildSpot("Placeholder_2", SpotB);
		var drift = Zone("SnowDrift", new Vector3(30, 0, 0), new Vector3(10, 10, 60), typeof(SnowDrift));
		GameTest.Child(drift, "Sprite", typeof(PackedSprite));
		Make("Landmark_Frostland_3_2", go =>
		{
			var storm = go.GetComponent<Landmark_Frostland_3_2>();
			storm.hurricaneEffect = (GameObject)Resources.Load("Objects/Landmarks/Frostland_3_2/Hurricane");
			storm.placeholderDriftGO = (GameObject)Resources.Load("Objects/Landmarks/Frostland_3_2/PlaceholderDrift");
			storm.snowdriftsGO = new[] { drift };
			storm.hurricaneDelay = 10;
		}, typeof(Landmark_Frostland_3_2));
	}

	static Transform DriftOn(string spot)
	{
		return GameObject.Find(spot).transform.Find("PlaceholderDrift(Clone)");
	}

	// The storm covers the empty spot with a drift, not the one with a tower, and raises the road's snowdrift; the
	// drift's hurricane melts it, and the spot takes a tower again.
	[Fact]
	public void BlizzardCoversTheEmptySpotAndTheHurricaneMeltsItsDrift()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Blizzard, new WaveSpec(60, 0, Peasant));
			Frames.RunFor(1.5f);
			GameSettings.instance.money = 200;
			Tap(SpotA);
			Click(Buttons().Single());
			Click(Buttons().Single());
			var road = GameObject.Find("SnowDrift").GetComponent<SnowDrift>();
			RunUntil(() => DriftOn("Placeholder_2") != null);
			Assert.Null(DriftOn("Placeholder_1"));
			Assert.Equal(1, road.transform.position.y);
			Assert.Equal(road.exitUnit, road.currentExitUnit);

			Tap(SpotB);
			Click(Buttons().Single());
			Click(Buttons().Single());
			Assert.Equal(200 - 70 - 30, GameSettings.instance.money);
			Frames.RunFor(1);
			Assert.Null(DriftOn("Placeholder_2"));
			Tap(SpotB);
			Click(Buttons().Single());
			Click(Buttons().Single());
			Assert.Equal("GunTower_lvl1", GameObject.Find("Placeholder_2").GetComponent<Placeholder>().tower.name);
		});
		Assert.Empty(errors);
	}

	// The prison gate of Level_2_2: its own wave manager beside the level's, whose first wave (two Peasants) comes in
	// 25 s; 20 s before it the gate parades that wave along a path of its own, which ends in a DestroyHuman zone.
	static void PrisonGate()
	{
		var levelWaves = GameObject.Find("WavesManager").GetComponent<WavesManager>();
		levelWaves.additionalWaveManager = new[] { Make("WavesManager_add", go =>
		{
			var wave = GameTest.Child(go, "Wave_1", typeof(Wave)).GetComponent<Wave>();
			wave.timeToStart = 25;
			var division = GameTest.Child(wave.gameObject, "Division_1", typeof(Division)).GetComponent<Division>();
			division.spawnPoint = GameObject.Find("SpawnPoint_1").GetComponent<SpawnPoint>();
			division.units = new[] { Peasant, Peasant }.Select(p => TheGame.instance.objectsLibrary.getObjectByPath(p)).ToArray();
			wave.divisions = new[] { division };
			go.GetComponent<WavesManager_add>().waves = new[] { wave };
		}, typeof(WavesManager_add)).GetComponent<WavesManager_add>() };
		var parade = Make("SpawnPoint_Parade", go => go.GetComponent<SpawnPoint>().waypoints = new[] { 0, 60 }.Select(x =>
		{
			var waypoint = GameTest.Child(go, "Waypoint_" + x).transform;
			waypoint.position = new Vector3(x, 0, -120);
			return waypoint;
		}).ToArray(), typeof(SpawnPoint)).GetComponent<SpawnPoint>();
		Zone("ParadeEnd", new Vector3(60, 0, -120), new Vector3(10, 10, 10), typeof(DestroyHuman));
		var gate = UnitsTests.MakeLandmark(typeof(Landmark_Desert_2_2), 20).GetComponent<Landmark_Desert_2_2>();
		gate.spawnPointBackgroundUnits = parade;
		gate.preWaveParticle = Make("PreWaveParticle", null, typeof(ParticleSystem));
	}

	// Both paraded Peasants walk to the zone at their path's end, where they are taken off the map: the parade costs
	// no health.
	[Fact]
	public void PrisonGateParadeEndsAtItsPathsEndWithoutCostingHealth()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, PrisonGate, new WaveSpec(100, 0, Peasant));
			Func<HumanBase[]> units = () => UnitsLayer.instance.GetUnits(u => true);
			RunUntil(() => units().Length == 2, 8);
			Assert.All(units(), u => Assert.Equal(Tag.Untagged, u.tag));
			var paraded = units().Select(u => u.gameObject).ToArray();
			RunUntil(() => units().Length == 0, 5);
			Assert.All(paraded, u => Assert.False(u.activeSelf));
			Assert.Equal(20, GameSettings.instance.health);
		});
		Assert.Empty(errors);
	}

	// The time machine takes the prison gate's wave manager back with the level's. Rewound to a wave that began before
	// the gate's wave came, the gate's wave comes again; rewound to one that began after it, that wave does not come
	// twice.
	[Theory]
	[InlineData(10, 2)]
	[InlineData(30, 1)]
	public void RewindTakesThePrisonGatesWaveBackWithTheChosenWave(float secondWave, int gateWaves)
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => { TimeMachine(); PrisonGate(); }, new WaveSpec(5, 0, Peasant), new WaveSpec(secondWave, 0, Peasant),
				new WaveSpec(100, 0, Peasant));
			var gate = WavesManager.instance.additionalWaveManager[0];
			var started = 0;
			gate.onWaveStartedEvent += wave => started++;
			stats.Souls = 600;
			RunUntil(() => WavesManager.instance.waveToShow == 2 && started == 1, 60);
			var dialog = TimeMachineDialog(2);
			TapOK(dialog);
			Assert.Equal(600 - 332, stats.Souls);
			Frames.RunFor(40);
			Assert.Equal(gateWaves, started);
		});
		Assert.Empty(errors);
	}
}
