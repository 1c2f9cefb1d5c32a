using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// Effects on enemies, Hellboy's blows, a unit that changes side, abilities aimed by a tap on the map; scene objects
// that act on units through triggers; the unit preview screen.
public class UnitsTests : IDisposable
{
	public void Dispose() { Close(); }

	// A tap on the road, as the player's finger makes it on the map: the button goes down there on the next frame.
	static void MapTap(Vector3 point)
	{
		Input.SimulateMousePosition(Camera.main.WorldToScreenPoint(point));
		Input.SimulateMouseButtonPress();
		Frames.Run(2);
	}

	// A click on an OnGUI screen at that point of its rects (y down from the top): the button comes up there on the
	// second frame; on the third, what the click made has started.
	internal static void GuiClick(float x, float y)
	{
		Input.SimulateMousePosition(new Vector3(x, Screen.height - y));
		Input.SimulateMouseButtonPress();
		Frames.Run(3);
	}

	// The level's landmark on its spot beside the path, with its sprite and abilities.
	internal static GameObject MakeLandmark(Type type, float cooldown, params GameObject[] abilities)
	{
		return Make(type.Name, go =>
		{
			go.layer = LayerMask.NameToLayer("Landmark");
			Box(go, Mark, new Vector3(40, 10, 40));
			go.GetComponent<PackedSprite>().animations = new[] { new UVAnimation { name = "Idle", frameCount = 8, framerate = 20, loopCycles = -1 } };
			foreach (var ability in abilities)
				ability.transform.parent = go.transform;
			go.GetComponent<Landmark>().cooldown = cooldown;
			go.GetComponent<Landmark>().abilitiesList = abilities;
		}, type, typeof(PackedSprite));
	}

	// The level's scene of the towers' tests (road, lightning, Hellboy) with one more ability on the HUD (named by its
	// class unless named here).
	internal static Action WithAbility<T>(Action<T> setup = null, string name = null) where T : Ability
	{
		return () =>
		{
			Scene();
			var abilities = GameObject.Find("Abilities").GetComponent<Abilities>();
			var ability = Make(name ?? typeof(T).Name, go =>
			{
				go.transform.parent = abilities.transform;
				go.GetComponent<T>().uiButton = (GameObject)Resources.Load("GUI/Abilities/AbilityButton");
				if (setup != null)
					setup(go.GetComponent<T>());
			}, typeof(T));
			abilities.abilitiesList = abilities.abilitiesList.Concat(new[] { ability }).ToArray();
		};
	}

	// The altar of Level_1_4 with its gong: enemies within 50 of a spot on the path's first leg stunned for 5 s, for
	// 50 gold.
	static void Altar()
	{
		var stun = Make("LM_Stun", go =>
		{
			var ability = go.GetComponent<LM_Stun>();
			ability.stunPosition = new GameObject("StunPosition").transform;
			ability.stunPosition.position = new Vector3(20, 0, 0);
			ability.stunDuration = 5;
			ability.stunRadius = 50;
			ability.landmarkAbilityCost = 50;
		}, typeof(LM_Stun));
		MakeLandmark(typeof(Landmark_Highlands_1_4), 20, stun);
	}

	// The catapult landmark of Level_3_3: its side artillery tower aims at a spot of the road off the path until a cast
	// of 50 gold turns its next three shots, a second apart, on the spot the player taps.
	static void Catapult()
	{
		GameObject.Find("Settings").GetComponent<GameSettings>().roadLayer = LayerMask.GetMask("Road");
		Make("Road", go => { go.layer = LayerMask.NameToLayer("Road"); Box(go, new Vector3(40, -0.5f, 10), new Vector3(120, 1, 40)); });
		var catapult = Make("LM_Catapult", go =>
		{
			go.GetComponent<LM_Catapult>().getMenu = true;
			go.GetComponent<LM_Catapult>().landmarkAbilityCost = 50;
		}, typeof(LM_Catapult));
		var landmark = MakeLandmark(typeof(Landmark_Frostland_3_3), 20, catapult).GetComponent<Landmark_Frostland_3_3>();
		landmark.towerGO = (GameObject)Resources.Load("Objects/Towers/ArtilleryTower/ArtilleryTower");
		landmark.defaultFirePosition = new GameObject("DefaultFirePosition").transform;
		landmark.defaultFirePosition.position = new Vector3(-15, 0, 25);
	}

	// Both enemies near the gong stop where they stand for the 5 s of the stun and walk on after; the altar casts
	// for those 5 s and then cools down for its 20 s.
	[Fact]
	public void StunHoldsTheEnemiesForItsTimeAndTheAltarCoolsDownAfter()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Altar, new WaveSpec(1, 0, Peasant, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 2);
			Frames.RunFor(0.5f);
			Cast();
			Assert.Equal(Landmark.State.Casting, landmark.state);
			var enemies = Enemies();
			var at = enemies.Select(e => e.transform.position).ToArray();
			Frames.RunFor(4.8f);
			Assert.Equal(at, enemies.Select(e => e.transform.position));
			Assert.All(enemies, e => Assert.True(e.isParalyze));
			Assert.Equal(Landmark.State.Casting, landmark.state);
			Frames.RunFor(0.5f);
			Assert.All(enemies, e => Assert.False(e.isParalyze));
			Assert.Equal(Landmark.State.Cooling, landmark.state);
			Frames.RunFor(1);
			Assert.All(enemies.Zip(at, (e, p) => e.transform.position.x - p.x), moved => Assert.InRange(moved, 20, 30));
			Frames.RunFor(18.5f);
			Assert.Equal(Landmark.State.Cooling, landmark.state);
			Frames.RunFor(0.5f);
			Assert.Equal(Landmark.State.Ready, landmark.state);
			Assert.Equal(1, StatisticsController.instance.getCounterValue(StatisticsController.Counters.CastStun));
		});
		Assert.Empty(errors);
	}

	// Hellboy summoned beside a Berserker: his birth hit leaves it 43 of 80 (50 less its quarter of physical
	// resistance); then he holds it where it stands and his blows kill it there.
	[Fact]
	public void HellboyKillsTheEnemyHeHolds()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Scene, new WaveSpec(1, 0, Berserker), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Frames.RunFor(0.4f);
			Click(AbilityButton("Hellboy"));
			Tap(enemy.transform.position + new Vector3(5, 0, 0));
			Assert.Equal(43, enemy.health);
			var at = enemy.transform.position;
			RunUntil(() => enemy.health == 0, 8);
			Assert.InRange(enemy.transform.position.x - at.x, 0, 10);
			Assert.Equal(1, StatisticsController.instance.getCounterValue(StatisticsController.Counters.EnemyDie));
			Assert.Equal(20, GameSettings.instance.health);
		});
		Assert.Empty(errors);
	}

	// The ability turns the enemy under the tap allied for 5 s: it stops where it was and waits; then it turns back
	// and marches on to the exit.
	[Fact]
	public void ConvertedEnemyStopsWhileAlliedAndMarchesOnWhenItTurnsBack()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, WithAbility<ConvertToAllied>(), new WaveSpec(1, 0, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Frames.RunFor(1);
			Click(AbilityButton("ConvertToAllied"));
			Tap(enemy.transform.position);
			Assert.True(enemy.isAllied);
			Assert.Equal(HumanBase.UnitState.WaitingForOpponent, enemy.State);
			var at = enemy.transform.position;
			Frames.RunFor(4);
			Assert.Equal(at, enemy.transform.position);
			Assert.Equal(20, GameSettings.instance.health);
			RunUntil(() => !enemy.isAllied, 1);
			Assert.Equal(HumanBase.UnitState.Run, enemy.State);
			RunUntil(() => GameSettings.instance.health == 19, 5);
		});
		Assert.Empty(errors);
	}

	// The teleport cast at the exit takes the first enemy that walks within its reach (30 across, 21 up the screen)
	// around the path's corner, fades it out for 0.5 s and puts it 30 back along its path, on the first leg, where it
	// walks on; with its one enemy taken the zone is gone.
	[Fact]
	public void TeleportThrowsAnEnemyBackAlongItsPath()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, WithAbility<TeleportAbility>(a =>
			{
				a.teleportObject = (GameObject)Resources.Load("Objects/Abilities/Teleport");
				a.teleportDistance = 30;
				a.abilityCooldown = 20;
			}), new WaveSpec(1, 0, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Click(AbilityButton("TeleportAbility"));
			Tap(Path[2]);
			RunUntil(() => StatisticsController.instance.getCounterValue(StatisticsController.Counters.Teleport) == 1);
			Assert.InRange(enemy.transform.position.x, 70, 73);
			RunUntil(() => enemy.transform.position.x < 70, 1);
			Assert.InRange(enemy.transform.position.x, 50, 55);
			Assert.InRange(enemy.transform.position.z, 0, 1);
			Frames.RunFor(1);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(Teleport)));
			RunUntil(() => GameSettings.instance.health == 19);
		});
		Assert.Empty(errors);
	}

	// The catapult picked in the landmark's menu waits for a tap on the map; its three shells then fall where the tap
	// was: the first kills the enemy there, not the one 20 behind, which walks into the second.
	[Fact]
	public void CatapultShellsFallWhereTheMapWasTapped()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, Catapult, new WaveSpec(1, 0, Peasant, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 2);
			var enemies = Enemies().OrderByDescending(e => e.transform.position.x).ToArray();
			Cast();
			Assert.Equal(100, GameSettings.instance.money);
			var spot = enemies[0].transform.position + new Vector3(4, 0, 0);
			MapTap(spot);
			Assert.Equal(50, GameSettings.instance.money);
			RunUntil(() => enemies[0].health == 0, 0.5f);
			Assert.InRange(enemies[0].transform.position.x - spot.x, -5, 5);
			Assert.Equal(30, enemies[1].health);
			RunUntil(() => enemies[1].health == 0, 1.5f);
			Assert.InRange(enemies[1].transform.position.x - spot.x, -10, 10);
		});
		Assert.Empty(errors);
	}

	// A trigger zone of the scene across the path's first leg between those x, with this component.
	static T Zone<T>(float from, float to, Action<T> setup) where T : MonoBehaviour
	{
		return LandmarksTests.Zone(typeof(T).Name, new Vector3((from + to) / 2, 0, 0), new Vector3(to - from, 10, 60),
			go => setup(go.GetComponent<T>()), typeof(T)).GetComponent<T>();
	}

	// The cannon's zone (x 10 to 50) takes the first Peasant as it comes; the second walks in 1 s behind while the
	// cannon shoots the first (2 a shot, 10 a second, its muzzle flash on) and is left alone. The first dies of the
	// shots in the zone and pays its 5 gold; the cannon drops it (the flash goes off) and the second walks on whole.
	[Fact]
	public void DualBarrelCannonShootsTheFirstEnemyInItsZoneDeadAndIgnoresTheSecond()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => Zone<DualBarrelCannon>(10, 50, c =>
			{
				c.damage = 2;
				c.muzzleEffects = new List<GameObject> { new GameObject("MuzzleFlash") };
			}), new WaveSpec(1, 0, Peasant, Peasant), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 2);
			var enemies = Enemies().OrderByDescending(e => e.transform.position.x).ToArray();
			var flash = GameObject.Find("MuzzleFlash");
			Assert.InRange(enemies[0].health, 2, 20);
			Assert.Equal(30, enemies[1].health);
			Assert.True(flash.activeSelf);
			RunUntil(() => enemies[0].health == 0, 1);
			Assert.InRange(enemies[0].transform.position.x, 20, 40);
			Assert.Equal(100 + 5, GameSettings.instance.money);
			Assert.False(flash.activeSelf);
			Frames.RunFor(1);
			Assert.Equal(30, enemies[1].health);
			RunUntil(() => GameSettings.instance.health == 19);
		});
		Assert.Empty(errors);
	}

	// The zone where walkers go into the background (x 40 to 60; 0.8 the size, untagged, casting every 200 s) changes
	// the Paladin that walks in; Hellboy summoned in it is left as he is unless the zone is set for allied units too.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ChangeHumanPropertiesChangesTheEnemiesEnteringItAndAlliesOnlyIfSet(bool onAllied)
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () =>
			{
				Scene();
				Zone<ChangeHumanProperties>(40, 60, z => { z.newScale = 0.8f; z.newTag = Tag.Untagged; z.newCastDelay = 200; z.onAllied = onAllied; });
			}, new WaveSpec(1, 0, Paladin), new WaveSpec(100, 0, Peasant));
			RunUntil(() => Enemies().Length == 1);
			var enemy = Enemies()[0];
			Assert.Equal(Tag.Enemy, enemy.tag);
			RunUntil(() => enemy.tag == Tag.Untagged, 2);
			Assert.Equal(0.8f * Vector3.one, enemy.transform.localScale);
			Assert.Equal(200, enemy.GetComponent<MobsAbilities>().castDelay);
			Click(AbilityButton("Hellboy"));
			Tap(new Vector3(50, 0, 20));
			var hellboy = (HellboyUnit)UnityEngine.Object.FindObjectOfType(typeof(HellboyUnit));
			Assert.Equal(onAllied ? Tag.Untagged : Tag.Allied, hellboy.tag);
			Assert.Equal((onAllied ? 0.8f : 1) * Vector3.one, hellboy.transform.localScale);
		});
		Assert.Empty(errors);
	}

	// The unit preview screen at the map's centre, its menu at the screen's centre on the GUI camera: the state row 50
	// below (45-wide cells: Run, Idle, Fight, Cast, Die), the Peasant's button the fourth spawn row under it. The Peasant
	// comes out, fights and dies; the next click brings another, and the one after removes it.
	[Fact]
	public void CharacterDemoSpawnsTheUnitSwitchesItsStateKillsAndRemovesIt()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 20, () => Make("CharacterDemo", go =>
			{
				go.GetComponent<CharacterDemo>().lookAt = new GameObject("LookAt");
				go.GetComponent<CharacterDemo>().peasant = TheGame.instance.objectsLibrary.getObjectByPath(Peasant);
			}, typeof(CharacterDemo)), new WaveSpec(100, 0, Peasant));
			GuiClick(700, 600);
			var unit = Enemies().Single();
			Assert.Equal(new Vector2(400, 155), new Vector2(unit.transform.position.x, unit.transform.position.z));   // its height is its depth
			GuiClick(750, 460);
			Assert.Equal(HumanBase.UnitState.Fight, unit.State);
			GuiClick(840, 460);
			Assert.Equal(0, unit.health);
			GuiClick(700, 600);
			Assert.Single(Enemies());
			GuiClick(700, 600);
			Assert.Empty(Enemies());
		});
		Assert.Empty(errors);
	}
}
