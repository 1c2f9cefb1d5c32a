using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static LevelScene;

// The victory dialog's counters and stars.
public class VictoryTests : IDisposable
{
	public void Dispose() { Close(); }

	// 17 health left of 17 is two stars (10 for two, 18 for three): the dialog counts up and shows two of its stars.
	[Fact]
	public void TwoStarWinShowsTwoStars()
	{
		var errors = Errors(() =>
		{
			Open("Level_2_1", 17, null, new WaveSpec(1, 0, Peasant));
			RunUntil(() => Enemies().Length == 1, 60);
			Enemies()[0].kill();
			Assert.Equal(2, TheGame.lastMissionStarsCount);
			Menu_Victory dialog = null;
			RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<Menu_Victory>()) != null, 5);
			var total = dialog.totalObject.transform.Find("Reward").GetComponent<SpriteText>();
			RunUntil(() => total.Text != "", 10);        // the counters, one a second, then the total
			Assert.Equal(new[] { true, true, false }, dialog.stars.Select(s => s.renderer.enabled));
			// The first win's achievement banner loads on a worker thread: let it show before the next test.
			MenuTests.RunUntil(() => GameObject.Find("SoulsCount") != null && GameObject.Find("SoulsCount").GetComponent<SpriteText>().Text != "", 5);
		});
		Assert.Empty(errors);
	}
}
