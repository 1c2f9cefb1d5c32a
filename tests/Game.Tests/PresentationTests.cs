using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;
using static TowersTests;

// What the levels present through their own tips (the Tips prefab: no "Tips" object in the scene): an
// ability's button, the rewind, Hellboy's cutscene.
public class PresentationTests : IDisposable
{
	public void Dispose() { Close(); }

	// The level's presentation object, its tips those of the Tips prefab, after the level's other objects.
	static Action With<T>(Action<T> setup, Action level = null) where T : MonoBehaviour
	{
		return () =>
		{
			UnityEngine.Object.DestroyImmediate(GameObject.Find("Tips"));
			if (level != null)
				level();
			Make(typeof(T).Name, go => setup(go.GetComponent<T>()), typeof(T));
		};
	}

	static bool Opened(string tip)
	{
		return stats.containValueInList(StatisticsController.Lists.Tips, tip);
	}

	static float ButtonZ(string ability)
	{
		return AbilityButton(ability).transform.localPosition.z;
	}

	// The towers' scene with the teleport too: the ability presented waits 70 back from the other buttons' line until
	// its tip (titled with its name) opens, 2 s into the first wave of its level; it is recorded then, and its button
	// slides back into line.
	[Theory]
	[InlineData("Level_2_1", "Lightning")]
	[InlineData("Level_3_1", "Teleport")]
	public void AbilityButtonComesBackAndTheAbilityIsRecordedWhenItsTipOpens(string level, string ability)
	{
		var errors = Errors(() =>
		{
			using (new LanguageTests.Culture("en-US"))
				Open(level, 20, With<AbilityPresentation>(p => { p.abilityName = ability; p.abilityTipName = "Tip_" + ability; },
					UnitsTests.WithAbility<TeleportAbility>(null, "Teleport")), new WaveSpec(1, 0, Peasant), new WaveSpec(100, 0, Peasant));
			Frames.Run(1);
			Assert.Equal(ButtonZ("Hellboy") - 70, ButtonZ(ability));
			Frames.RunFor(2.5f);
			Assert.False(stats.containValueInList(StatisticsController.Lists.Abilities, ability));
			var tip = TipsTests.OpenedTip();
			Assert.Equal(ability, tip.transform.Find("Title").GetComponent<SpriteText>().Text);
			Assert.True(stats.containValueInList(StatisticsController.Lists.Abilities, ability));
			GameTest.Click(tip.transform.Find("TipButton"));
			Frames.RunFor(1.1f);
			Assert.Equal(ButtonZ("Hellboy"), ButtonZ(ability), 3);
		});
		Assert.Empty(errors);
	}

	// In Level_1_3 (Level_1_2 won, so the HUD has the rewind) the rewind is hidden until its tip opens, 2 s into the
	// second wave, and shows 1 s after.
	[Fact]
	public void RewindShowsAgainAfterItsTip()
	{
		var errors = Errors(() =>
		{
			Open("Level_1_3", 20, With<RewindPresentation>(p => p.abilityTipName = "Tip_Rewind", () => stats.addCompletedLevel("Level_1_2", 3, 0)),
				new WaveSpec(1, 0, Peasant), new WaveSpec(5, 0, Peasant), new WaveSpec(100, 0, Peasant));
			var panel = GameObject.Find("GUI_Info/Wave").GetComponent<GUI_WavePanel>();
			Frames.Run(1);
			Assert.True(panel.isRewindHidden);
			RunUntil(() => Opened("Tip_Rewind"));
			Frames.RunFor(0.9f);
			Assert.True(panel.isRewindHidden);
			RunUntil(() => !panel.isRewindHidden, 0.2f);
		});
		Assert.Empty(errors);
	}

	// Hellboy's presentation in Level_4_1: its trigger across the path's first leg (x 20), its Hell down the path (a
	// sphere growing to 10 at x 45), and the alt wave that takes the first wave's place, the scene's third wave, which
	// the waves' list leaves out.
	static void HellboyScene(HellboyPresentation presentation)
	{
		var hell = GameTest.Child(presentation.gameObject, "Hell", typeof(MeshRenderer), typeof(SphereCollider), typeof(TimedCutOut));
		GameTest.Child(hell, "Start");                            // both at its middle
		GameTest.Child(hell, "Center");
		hell.renderer.sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		hell.GetComponent<SphereCollider>().isTrigger = true;
		hell.GetComponent<TimedCutOut>().maxColliderRadius = 10;
		hell.SetActive(false);
		Box(presentation.gameObject, new Vector3(20, 0, 0), new Vector3(10, 10, 60));
		presentation.collider.isTrigger = true;
		hell.transform.position = new Vector3(45, 0, 0);
		var waves = WavesManager.instance;
		presentation.waveToReplace = waves.waves[0].gameObject;
		presentation.altWave = waves.waves[2].gameObject;
		waves.waves = waves.waves.Take(2).ToArray();
		presentation.tipAbilityName = "Tip_Hellboy";
	}

	// Hellboy's button waits 70 back and the next wave 100 s more. The first of the alt wave (its units half again as
	// strong), a Paladin, walks into the trigger and starts the cutscene, which makes it stop and cast where the Hell
	// rises: the Hell spares it and kills the Peasant walking in behind it, Hellboy rises at the trigger and kills the
	// rest. Then the tip opens, the button slides back, the first wave is back in the list, the next one on its
	// time, and the presentation is counted. A player who has seen it gets none of this.
	[Fact]
	public void HellboyPresentationRunsToItsEndTheFirstTime()
	{
		var errors = Errors(() =>
		{
			Open("Level_4_1", 20, With<HellboyPresentation>(HellboyScene, Scene), new WaveSpec(1, 0, Peasant), new WaveSpec(10, 0, Peasant),
				new WaveSpec(0, 0, Paladin, Peasant, Peasant, Peasant, Peasant, Peasant));
			var input = Camera.main.GetComponent<InputController>();
			Frames.Run(1);
			Assert.Equal(ButtonZ("Lightning") - 70, ButtonZ("Hellboy"));
			Assert.Equal(110, WavesManager.instance.waves[1].timeToStart);
			RunUntil(() => Enemies().Length == 1);
			var first = Enemies()[0];
			Assert.Equal("Paladin_custom", first.name);
			Assert.Equal(150, first.health);
			Frames.RunFor(0.1f);                                     // it reaches the trigger 0.25 s after it appears
			Assert.True(input.isInput);
			RunUntil(() => !input.isInput, 0.2f);
			RunUntil(() => Enemies().Length == 2);
			var second = Enemies()[1];
			RunUntil(() => second.health == 0, 3);
			Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(HellboyUnit)));
			RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(HellboyUnit)) != null);
			Assert.Equal(HumanBase.UnitState.Cast, first.State);
			Assert.True(first.collider.bounds.Intersects(GameObject.Find("Hell").collider.bounds));
			Assert.Equal(150, first.health);
			var left = Enemies();
			Assert.NotEmpty(left);
			RunUntil(() => Opened("Tip_Hellboy"));
			Assert.All(left, e => Assert.Equal(0, e.health));
			Assert.Empty(Enemies());
			Assert.Equal(20, GameSettings.instance.health);
			GameTest.Click(TipsTests.OpenedTip().transform.Find("TipButton"));
			Frames.RunFor(1.1f);
			Assert.True(input.isInput);
			Assert.Equal(ButtonZ("Lightning"), ButtonZ("Hellboy"), 3);
			Assert.Equal("Wave_1", WavesManager.instance.waves[0].name);
			Assert.Equal(10, WavesManager.instance.waves[1].timeToStart);
			Assert.Equal(1, stats.getCounterValue(StatisticsController.Counters.HellboyInGame));
			Assert.True(stats.containValueInList(StatisticsController.Lists.Abilities, "Hellboy"));

			Load("Level_4_1");                                       // seen: the button in line, the waves as they are
			Assert.Equal(ButtonZ("Lightning"), ButtonZ("Hellboy"), 3);
			Assert.Equal("Wave_1", WavesManager.instance.waves[0].name);
			Assert.Equal(10, WavesManager.instance.waves[1].timeToStart);
		});
		Assert.Empty(errors);
	}
}
