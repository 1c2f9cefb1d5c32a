/*
 * Drives the title screen's profile window and the statistics singleton through creating,
 * choosing, saving, reloading and deleting profiles, and through moving old PlayerPrefs keys into
 * per-profile files under the profiles folder. A restart is simulated by resetting the singletons
 * listed in singletons, so the next access to StatisticsController.instance reads what was saved.
 * Every check after a restart therefore depends on saveStorage having been called before it. Slots
 * are found in the window's ProfilesScroller either by position or by the profile name their
 * transform carries. The last two tests check best stars kept per mode and an achievement that
 * counts toward its own achievements count.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProfilesTests
{
	/// <summary>
	/// These three singletons hold state loaded from saved data, and they are always reset together
	/// so that no stale copy of the previous run survives the restart.
	/// </summary>
	static readonly System.Type[] singletons = { typeof(StatisticsController), typeof(ProfilesManager), typeof(Achievements) };

	// A new run of the game on the same data folder: its first touch of the statistics reads what the last run saved.
	static StatisticsController Relaunch()
	{
		Frames.Reset();
		GameTest.ResetStatics(singletons);
		return StatisticsController.instance;
	}

	// The title screen's profiles button.
	static Window_Profiles OpenProfiles(GUI_MainScene menu)
	{
		menu.ShowProfiles();
		return menu.profilesWin;
	}

	/// <summary>
	/// Returns the scroll item at that position. After a fresh start, index 1 is the slot after the
	/// only existing profile, and it holds the new-profile button.
	/// </summary>
	static Transform Slot(Window_Profiles window, int index)
	{
		return window.transform.Find("ProfilesScroller").GetComponent<UIScrollList>().GetItem(index).transform;
	}

	/// <summary>
	/// Profile slots are named after their profile. Single throws when no slot, or more than one,
	/// carries that name, so every lookup also checks that names are unique.
	/// </summary>
	static Transform Slot(Window_Profiles window, string profile)
	{
		var list = window.transform.Find("ProfilesScroller").GetComponent<UIScrollList>();
		return Enumerable.Range(0, list.Count).Select(i => list.GetItem(i).transform).Single(t => t.name == profile);
	}

	[Fact]
	public void ProfilesAreMadeChosenSavedFoundAfterARestartAndDeleted()
	{
		var menu = MenuTests.Menu();
		var stats = StatisticsController.instance;
		var first = stats.currentProfileName;
		Assert.NotNull(first);

		var window = OpenProfiles(menu);
		// Making a profile also switches the current profile to it and asks for the main menu to
		// be reloaded.
		Slot(window, 1).Find("NewProfileButton").GetComponent<UIButton>().SimulateClick();
		var second = stats.currentProfileName;
		Assert.NotEqual(first, second);
		Assert.Equal("MainMenu", TheGame.sceneToLoad);
		stats.Souls += 40;
		stats.addOtherCounter(StatisticsController.Counters.SoulGain, 40);
		stats.addToList(StatisticsController.Lists.OpenedMaps, "Level_1_2");
		stats.addCompletedLevel("Level_1_2", 3, 0);
		// Without this save, the restart below would find none of the values just set.
		stats.saveStorage();

		menu = MenuTests.Menu(sameData: true);
		stats = StatisticsController.instance;
		Assert.Equal(second, stats.currentProfileName);
		Assert.Equal(40, stats.Souls);
		Assert.Equal(40, stats.getCounterValue(StatisticsController.Counters.SoulGain));
		Assert.True(stats.containValueInList(StatisticsController.Lists.OpenedMaps, "Level_1_2"));
		Assert.Equal(3, stats.levelStars("Level_1_2", 0));

		window = OpenProfiles(menu);
		// The slot shows the profile's souls, and its stars as earned over the total.
		Assert.Equal("40", Slot(window, second).Find("ProfileButton/Text_Souls").GetComponent<SpriteText>().Text);
		Assert.Equal("3/225", Slot(window, second).Find("ProfileButton/Text_Stars").GetComponent<SpriteText>().Text);
		Slot(window, first).Find("ProfileButton").GetComponent<UIButton>().SimulateClick();
		Assert.Equal(first, stats.currentProfileName);
		stats.saveStorage();

		window = OpenProfiles(MenuTests.Menu(sameData: true));
		// The first profile is current by now, so the one being deleted is not in use; once the
		// notification is dismissed, its file must be gone.
		Slot(window, second).Find("ProfileButton/DeleteButton").GetComponent<UIButton>().SimulateClick();
		var notification = window.transform.Find("Notification");
		Assert.True(notification.gameObject.activeSelf);
		GameTest.Click(notification.Find("QuitButton"));
		Assert.False(notification.gameObject.activeSelf);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "profiles", second)));

		stats = Relaunch();
		Assert.Equal(first, stats.currentProfileName);
		Assert.Equal(0, stats.Souls);
		Assert.Single(stats.profilesList());
	}

	[Fact]
	public void OldKeysBecomeProfileFilesWithCountersAndGradesCarriedOver()
	{
		var path = GameTest.Restart(singletons);
		PlayerPrefs.SetString("Storage", EncryptionController.encrypt(
			"{\"souls\":7,\"counters\":{\"AllComplete2Stars\":3},\"levels\":[{\"ident\":\"Level_1_2\",\"grade\":2}]}"));
		// profile0 has both spellings of the one-star counter, 2 and 5, so migrating it has to
		// merge the two.
		PlayerPrefs.SetString("profile0", EncryptionController.encrypt("{\"souls\":1,\"counters\":{\"AllComplete1Stars\":2,\"AllComplete1Star\":5}}"));
		PlayerPrefs.SetString("profile1", EncryptionController.encrypt("{\"souls\":2}"));
		PlayerPrefs.Save();

		var stats = Relaunch();
		// Each old key is removed once it is migrated and becomes exactly one file: three keys
		// give three files.
		Assert.False(PlayerPrefs.HasKey("Storage") || PlayerPrefs.HasKey("profile0") || PlayerPrefs.HasKey("profile1"));
		Assert.Equal(3, Directory.GetFiles(Path.Combine(path, "profiles")).Length);
		Assert.Equal(new[] { 1, 2, 7 }, stats.profilesList().Select(p => p.souls).OrderBy(s => s));
		var old = stats.profilesList().Single(p => p.souls == 7);
		// The old plural counter name is renamed to the singular one and keeps its value of 3.
		Assert.Equal(3, old.counters["AllComplete2Star"]);
		Assert.False(old.counters.ContainsKey("AllComplete2Stars"));
		// A legacy single grade lands in slot 0 of the level's per-mode grades.
		Assert.Equal(2, old.levels.Single().grades[0]);
		Assert.Equal(5, stats.profilesList().Single(p => p.souls == 1).counters["AllComplete1Star"]);   // both names: the larger
		Assert.Contains(stats.currentProfileName, stats.profilesList().Select(p => p.profileName));
	}

	[Fact]
	public void ALevelKeepsItsBestStarsPerMode()
	{
		GameTest.Restart(singletons);
		var stats = StatisticsController.instance;
		// Mode 0 sees 2, 1, 3 and keeps 3. Mode 1 sees 3, 2 and keeps 3. A later, lower result
		// never replaces a better one.
		stats.addCompletedLevel("Level_1_2", 2, 0);
		stats.addCompletedLevel("Level_1_2", 3, 1);
		stats.addCompletedLevel("Level_1_2", 1, 0);
		stats.addCompletedLevel("Level_1_2", 3, 0);
		stats.addCompletedLevel("Level_1_2", 2, 1);
		Assert.Equal(3, stats.levelStars("Level_1_2", 0));
		Assert.Equal(3, stats.levelStars("Level_1_2", 1));
		// A known level answers 0 for a mode that was never played, while an unknown level answers
		// null.
		Assert.Equal(0, stats.levelStars("Level_1_2", 2));
		Assert.Null(stats.levelStars("Level_1_3", 0));
		// The total is 3 + 3 from the two played modes.
		Assert.Equal(6, stats.TotalStars);
	}

	// The achievement for the achievements count adds to that count as it is earned.
	[Fact]
	public void ACounterReachingAnAchievementsCountKeepsWhatThatAchievementAddsToIt()
	{
		var stats = AchievementsTests.NewGame();
		// Only achievements with an empty stat_name are completed directly, so none of them
		// depends on a counter; ten are taken.
		foreach (var achieve in Achievements.instance.ToList().Where(a => a.stat_name == "").Take(10).ToList())
			Achievements.instance.completeAchieve(achieve.ident);
		Assert.Contains("Earn10Achievements", stats.getValuesFromList(StatisticsController.Lists.Achievements));
		// The tenth completion earns Earn10Achievements, which is listed and counted too, giving
		// 11 rather than 10.
		Assert.Equal(11, stats.getValuesFromList(StatisticsController.Lists.Achievements).Length);
		Assert.Equal(11, stats.getCounterValue(StatisticsController.Counters.AchievementsCount));
	}
}
