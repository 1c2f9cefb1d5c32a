/*
 * A lazily created singleton that keeps device-wide settings in SharedData and forwards per-player
 * statistics to whichever profile ProfilesManager reports as selected. The first instance access
 * loads SharedData from PlayerPrefs, where it is stored as JSON passed through
 * EncryptionController. firsStart then selects a profile: the last saved name, otherwise the first
 * existing profile, otherwise a newly created one. Counters, kills, built towers and skills are
 * string-keyed dictionaries in the profile, updated through incrementCounter, which also reports
 * to Achievements. Named lists are string arrays without duplicates. Within this class, only
 * saveStorage writes data out, and the ability use counts are kept only in memory.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using JsonFx.Json;
using System.IO;
using System.Security.Cryptography;

public class StatisticsController : IStatisticsController
{
	/// <summary>
	/// Invoked by the Souls setter with the new value, after the value is stored.
	/// </summary>
	public System.Action<int> onSoulsCountChange;

	private const string versionFilePath = "version";

	private const string halloweenBonusRegion = "Desert";

	// Версия сериализации (для того, чтобы была возможность делать миграцию). Надо не забывать отмечать
	// ее инкрементом при изменении данных в WSDATA
	private int CURRENT_VERSION = 1;

	/// <summary>
	/// Each member's ToString is the key in profile.counters, so renaming a member changes the key
	/// read from saved profiles.
	/// </summary>
	public enum Counters
	{
		Wins,
		Loss,
		SoulSpend,
		SoulGain,
		SoulGainForAchievements,
		SoulGainForInApp,
		LiveSpend,
		LiveSave,
		TimeSpendCommon,
		TimeSpendInGame,
		GoldGainFromMonster,
		GoldGainFromPrewave,
		GoldGainFromSell,
		GoldGain,
		GoldSpent,
		EnemyDie,
		EnemyDieFlying,
		EnemyDiePaladin,
		EnemyDieBerserker,
		AllComplete1Star,
		AllComplete2Star,
		AllComplete3Star,
		LightningKill,
		LightningDamageInWater,
		Teleport,
		SummonHellboy,
		PrewaveCount,
		BuildTowerCount,
		SellTowerCount,
		PoisonCloudCast,
		FreezeRiver,
		MeltPlaceholder,
		CastVolcano,
		FireRiverDamage,
		GreedyEnemies,
		HellboyLifeTime,
		HellboyInGame,
		MainMapOpenCount,
		LevelTraining,
		LevelTraining2,
		MenuTraining,
		AchievementsCount,
		LandmarkUses,
		PaladinTime,
		ShowVolcanoInside,
		ShowShopButton,
		CastStun,
		CastFear,
		ShowedStars,
		InappCount,
		FailsCount,
		GameCount,
		FailMessageShowed,
		DiscountWindowShowed,
		DiscountBuy,
		InitialRestore,
		UpgradeMessageShowed,
		OfferShowed
	};
	
	/// <summary>
	/// Member names are used through ToString as keys in profile.lists, so renaming one changes the
	/// stored key.
	/// </summary>
	public enum Lists
	{
		Enemies,
		Towers,
		Tips,
		Popups,
		Achievements,
		OpenedMaps,
		Abilities,
		HardcoreMaps,
		InfernoMaps,
		RegionsOpened
	};
	
	public const int MaxProfile = 20;

	private StatisticsController()
	{
		sharedData_ = new SharedData();
		// не очень уверен, что это тут правильное место, но у меня больше нет версий, чтобы все это  переделать
		Dictionary<string, object> d=new Dictionary<string, object>();
		// Plain abilities hold one int use count, while Landmark and Rewind hold two ints, uses
		// and total cost, matching the casts in addAbilityLandmarkRewindCount.
		d.Add("Lightning", 0);
		d.Add("Teleport", 0);
		d.Add("Hellboy", 0);
		d.Add("Landmark", new int[] { 0, 0 });
		d.Add("Rewind", new int[] { 0, 0 });
		abilityLandmarkRewindCount = d;
	}

	public ValrorioProfile selectedProfile
	{ 
		get
		{
			return ProfilesManager.getSelectedProfile();
		}
	}

	private SharedData sharedData_;

	private ExecutionManager executionManager__;
	private ExecutionManager executionManager_
	{
		get
		{
			// The manager is looked up on first use. While AsyncLoader has no instance, the field
			// stays null and the lookup is tried again on the next read.
			if (executionManager__ == null)
			{
				var loader = AsyncLoader.instance;
				if (loader != null)
				{
					executionManager__ = loader.GetComponent<ExecutionManager>();
				}
			}
			return executionManager__;
		}
	}

	public SharedData sharedData
	{
		get
		{
			return sharedData_;
		}
	}

	public string currentProfileName
	{
		get
		{
			return selectedProfile != null ? selectedProfile.profileName : null;
		}
	}

	public void resetCurrentProfile()
	{
		ProfilesManager.resetSelectedProfile();
	}

	private static string localProfilesDirectory_;
	public static string localProfilesDirectory
	{
		get
		{	
			if (localProfilesDirectory_ == null)
			{	
				string dir = Path.Combine(Application.persistentDataPath, "profiles");
				// Computed once per run. Directory.CreateDirectory does nothing if the folder
				// already exists.
				Directory.CreateDirectory(dir);
				localProfilesDirectory_ = dir;
			}
			return localProfilesDirectory_;
		}
	}

	private static StatisticsController _instance = null;
	public static StatisticsController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new StatisticsController();
				// loadStorage must run before firsStart, which relies on lastProfileName from the
				// saved SharedData.
				_instance.loadStorage();
				_instance.firsStart();
			}

			return _instance;
		}
	}

	private void firsStart()
	{
		// Reading the property makes sure the profiles folder exists before ProfilesManager is
		// asked for profiles.
		var profileDir = localProfilesDirectory;

		if (!sharedData_.firstStart.HasValue)
		{
			// Set only once, and totalPlayTime measures from this moment.
			sharedData_.firstStart = DateTime.Now;
		}

		if (!string.IsNullOrEmpty(sharedData_.lastProfileName))
		{
			Debug.Log("Profile name is not null: " + sharedData_.lastProfileName);
			ProfilesManager.selectProfile(sharedData_.lastProfileName);
		}
		else
		{
			var profiles = ProfilesManager.getAllProfiles();
			ValrorioProfile profile;
			if (profiles.Count > 0)
			{
				Debug.Log("Profile name is null, but there are some profiles. Let's try to choise one of them.");
				profile = profiles[0];
			}
			else
			{
				Debug.Log("Profile name is null let's create a new one.");
				profile = ProfilesManager.createNewProfile();
			}
			// Goes through selectProfile so lastProfileName is recorded for the next launch.
			selectProfile(profile.profileName);
			Debug.Log("Profile name is " + (sharedData.lastProfileName ?? "WTF?"));
		}
	}

	private void checkVersion()
	{
	}

	private string getCurrentVersion()
	{
		// The text of the "version" resource wins, and the stored version is used only when that
		// asset is missing.
		TextAsset versionFile = Resources.Load(versionFilePath) as TextAsset;
		if (versionFile != null)
			return versionFile.text;
		else
			return sharedData_.version;
	}

	public static T deserialize<T>(string encrypted) where T : class
	{
		// The reverse of serialize: the string is decrypted first, then parsed as JSON.
		string decrypted = EncryptionController.decrypt(encrypted);
		return JsonReader.Deserialize<T>(decrypted);
	}

	public static string serialize<T>(T profile) where T : class
	{
		string stringJson = JsonWriter.Serialize(profile);
		string encrypted = EncryptionController.encrypt(stringJson);
		return encrypted;
	}

	const string SharedDataName = "SharedData";

	private void loadSharedData()
	{
		Debug.Log("Loading shared data");
		if (PlayerPrefs.HasKey(SharedDataName))
		{
			// When the key is missing, the SharedData created in the constructor stays in place
			// with its defaults.
			sharedData_ = deserialize<SharedData>(PlayerPrefs.GetString(SharedDataName));
		}
	}

	private void saveSharedData()
	{
		Debug.Log("Saving shared data");
		PlayerPrefs.SetString(SharedDataName, serialize(sharedData_));
	}

	private void loadStorage()
	{	
		loadSharedData();
	}

	public void saveStorage()
	{

		if (selectedProfile != null)
		{
			// Stores DateTime ticks despite the name, and SyncProfiles.bestProfile keeps whichever
			// profile has the larger value.
			selectedProfile.lastLaunchTimeMs = DateTime.UtcNow.Ticks;
			ProfilesManager.saveProfile(selectedProfile);
		}
		// Becomes null when no profile is selected.
		sharedData.lastProfileName = currentProfileName;
		saveSharedData();

		// Flushes both PlayerPrefs writes made above to disk.
		PlayerPrefs.Save();
	}
	
	private void reloadGame()
	{	
		resetCurrentProfile();
		TheGame.firstLaunch = true;
		TheGame.LoadLevel("MainMenu");
	}

	public ValrorioProfile selectProfile(string profileName)
	{
		var profile = ProfilesManager.selectProfile(profileName);
		if (profile != null)
		{
			// Updated only when the selection succeeded.
			sharedData.lastProfileName = profileName;
		}
		return profile;
	}

	public List<ValrorioProfile> profilesList()
	{
		return ProfilesManager.getAllProfiles();
	}
	
	/// <summary>
	/// A missing key starts at 0. The new total is stored before the achievement check, which
	/// receives the old value and the increment: old 3 plus count 2 stores 5 and passes (3, 2), so
	/// an award that adds to the same counter adds to the new total.
	/// </summary>
	private void incrementCounter(Dictionary<string, int> dict, string ident, int count)
	{
		int val = 0;
		if (!dict.TryGetValue(ident, out val))
		{
			dict.Add(ident, val);
		}
		dict[ident] = val + count;

		Achievements.instance.completeAchieve(ident, val, count);
	}

	public void addCompletedLevel(string ident, int stars, int modeId)
	{
		LevelRecord level = null;
		// The scan is linear, and if several records share an ident, the last one wins.
		selectedProfile.levels.ForEach((curLevel) => {
			if (curLevel.ident == ident) 
			{
				level = curLevel;
			}
		});
		if (level == null) {
			level = new LevelRecord();
			level.ident = ident;
			selectedProfile.levels.Add(level);
		}
		// Keeps the best result per mode. With grades[1] at 2, passing 3 stores 3, while passing 1
		// leaves 2.
		if (level.grades[modeId] < stars) {
			level.grades[modeId] = stars;
		}
	}
	
	public void addBuildedTower(string ident)
	{
		incrementCounter(selectedProfile.buildedTowers, ident, 1);
	}

	public void addMonsterKill(string ident)
	{
		incrementCounter(selectedProfile.kills, ident, 1);
	}
	
	public void addOtherCounter(Counters ident, int count = 1)
	{
		// Does nothing when no profile is selected.
		if (selectedProfile != null)
		{
			incrementCounter(selectedProfile.counters, ident.ToString(), count);
		}
	}

	public void addOtherCounter(string ident, int val = 1)
	{
		incrementCounter(selectedProfile.counters, ident, val);
	}
	
	public void clearOtherCounter(Counters ident)
	{
		clearOtherCounter(ident.ToString());
	}

	public void clearOtherCounter(string ident)
	{
		// Only resets a key that already exists, so a missing counter is not created.
		if (selectedProfile.counters.ContainsKey(ident))
		{
			selectedProfile.counters[ident] = 0;
		}
	}
	
	public void addSkillLevel(string ident)
	{
		incrementCounter(selectedProfile.skills, ident, 1);
	}

	public bool addToList(Lists list, string val)
	{
		string [] attr;
		if (selectedProfile.lists.ContainsKey(list.ToString()))
		{
			attr = selectedProfile.lists[list.ToString()];
		} 
		else 
		{
			// An empty entry is stored even before the value is checked.
			attr = new string[]{};
			selectedProfile.lists.Add(list.ToString(), attr);
		}
		if (Array.FindIndex(attr, obj => obj == val) == -1) 
		{
			// Each addition copies the array one element longer. Adding "b" to ["a"] gives
			// ["a","b"] and returns true, while adding "a" again returns false.
			Array.Resize(ref attr, attr.Length+1);
			attr[attr.Length-1] = val;
			selectedProfile.lists[list.ToString()] = attr;
			return true;
		}
		return false;
	}

	public bool containValueInList(Lists list, string val)
	{
		string [] attr;
		// Returns false when no profile is selected or the list was never created.
		if ((selectedProfile != null) && (selectedProfile.lists.ContainsKey(list.ToString())))
		{
			attr = selectedProfile.lists[list.ToString()];
		} 
		else 
		{		
			return false;
		}
		if (Array.FindIndex(attr, obj => obj == val) == -1) 
		{
			return false;
		}
		return true;
	}

	public void clearList(Lists list)
	{
		if (selectedProfile.lists.ContainsKey(list.ToString())) {
			selectedProfile.lists.Remove(list.ToString());
		}
	}

	public string [] getValuesFromList(Lists list)
	{
		if ((selectedProfile != null) && (selectedProfile.lists.ContainsKey(list.ToString()))) 
		{
			// Returns the stored array itself, not a copy.
			return  selectedProfile.lists[list.ToString()];
		}
		return new string[]{};
	}

	public bool containsBuildedTower(string ident)
	{
		return selectedProfile.buildedTowers.ContainsKey(ident);
	}
	
	public void eraseStorage()
	{
	}

	public int getMonsterKill()
	{
		int kills = 0;
		// Sums the kills of all monster idents together.
		foreach (KeyValuePair<string, int> element in selectedProfile.kills)
		{
			kills += element.Value;
		}
		return kills;
	}

	public bool isGameCenterConnected
	{
		get
		{
			return sharedData_.isGameCenterConnected;
		}
		set
		{
			sharedData_.isGameCenterConnected = value;
		}
	}

	public int TotalStars
	{
		get
		{	
			var total = 0;
			if (selectedProfile != null)
			{
				 // Adds the stars of every mode of every recorded level.
				 selectedProfile.levels.ForEach((level) => 
				{ 				
					for (int i = 0; i < level.grades.Length; i++) 
					{
						total += level.grades[i];
					}
				});
			}
			return total;
		}
	}

	public TimeSpan totalPlayTime
	{
		get
		{
			if (sharedData_ != null && sharedData_.firstStart.HasValue)
			{
				return DateTime.Now - sharedData_.firstStart.Value;
			}
			return new TimeSpan();
		}
	}

	/// <summary>
	/// Returns null when no profile is selected or the level has no record. A recorded level can
	/// still give 0.
	/// </summary>
	public int? levelStars(string levelName, int modeId)
	{
		int? stars = null;
		if (selectedProfile != null)
		{
			LevelRecord level = selectedProfile.levels.Find(x => x.ident == levelName);
			if (level != null)
			{
				stars = level.grades[modeId];
			}
		}
		return stars;
	}

	public int? levelStars(string levelName)
	{
		int? stars = null;
		if (selectedProfile != null)
		{
			LevelRecord level = selectedProfile.levels.Find(x => x.ident == levelName);
			if (level != null)
			{
				stars = 0;
				for (int i = 0; i < level.grades.Length; i++)
				{
					stars += level.grades[i];
				}
			}
		}
		return stars;
	}

	public int LevelsOpenCount()
	{
		// One more than the number of recorded levels.
		return selectedProfile.levels.Count + 1;
	}

	public string GetLastOpenedLevelId()
	{
		string levelName = string.Empty;
		if (selectedProfile != null)
		{
			var levels = selectedProfile.levels;
			// Walks the levels in list order, so the result is the last recorded level with at
			// least one star in any mode, or an empty string when there is none.
			for (int i = 0; i < levels.Count; ++i)
			{
				var starsFromCurLevel = levelStars(levels[i].ident);
				if (starsFromCurLevel.HasValue && starsFromCurLevel.Value > 0)
				{
					levelName = levels[i].ident;
				}
			}
		}
		return levelName;
	}
		
	public Dictionary<string, int> skills
	{
		get
		{
			if (selectedProfile != null)
				return selectedProfile.skills;
			else
				return new Dictionary<string, int>();
		}
	}

	public int inappsCount
	{
		get
		{
			return getCounterValue(StatisticsController.Counters.InappCount);
		}
	}

	public DateTime? lastVunglePlay
	{
		get
		{
			if (sharedData_ == null) return null;
			return sharedData_.lastVunglePlay;
		}
		set
		{
			if (sharedData_ == null) return;
			sharedData_.lastVunglePlay = value;
		}
	}
	
	public int getCounterValue(Counters ident)
	{
		return getCounterValue(ident.ToString());
	}
	
	public int getCounterValue(string ident)
	{
		int value = 0;
		if (selectedProfile != null)
		{
			if (selectedProfile.counters.ContainsKey(ident))
			{
				value = selectedProfile.counters[ident];
			}
		}
		return value;
	}

	public float SFXVolume
	{
		get
		{
			return sharedData_.sfxVolume;
		}
		set
		{
			sharedData_.sfxVolume = value;
		}
	}

	public float MusicVolume
	{
		get
		{
			return sharedData_.musicVolume;
		}
		set
		{
			sharedData_.musicVolume = value;
		}
	}
		
	public int Souls
	{
		get
		{
			return selectedProfile != null ? selectedProfile.souls : 0;
		}
		set
		{
			// Requires a selected profile. The getter returns 0 without one, but this setter does
			// not check for it.
			selectedProfile.souls = value;
			if (onSoulsCountChange != null)
			{
				onSoulsCountChange(value);
			}
		}
	}

	public bool enableHealthBar
	{
		get
		{
			return sharedData_.enableHealthBar;
		}
		set
		{
			sharedData_.enableHealthBar = value;
		}
	}

	public string Version
	{
		get
		{
			// Trim removes whitespace around the stored version text.
			return sharedData_.version.Trim();
		}
	}

	public float easyPlayPoints
	{
		get
		{
			return selectedProfile.easyPlayPoints;
		}
		set 
		{
			selectedProfile.easyPlayPoints = value;
		}
	}

	private Dictionary<string, object> abilityLandmarkRewindCount;

	/// <summary>
	/// Names not present are ignored. Without a cost, the plain count is increased. With a cost,
	/// uses and total cost both grow: Landmark at [2, 30] with cost 15 becomes [3, 45]. Plain
	/// ability names must be passed without a cost, and Landmark or Rewind must be passed with one,
	/// or the cast throws.
	/// </summary>
	public void addAbilityLandmarkRewindCount(string name, int cost=-1)
	{
		if(abilityLandmarkRewindCount.ContainsKey(name))
		{
			if(cost<0) // не затратноиспользованиеспособностей
			{
				int n=(int)abilityLandmarkRewindCount[name];
				n++;
				abilityLandmarkRewindCount[name]=n;
			}
			else
			{
			// затратно- использование способностей
			int[] n=(int[])abilityLandmarkRewindCount[name];
			n[0]++;
			n[1]+=cost;
			abilityLandmarkRewindCount[name]=n;
			}
		}
	}

	/// <summary>
	/// Returns a boxed int, an int array, or null, and the caller must cast it according to the
	/// name.
	/// </summary>
	public object getAbilityLandmarkRewindCount(string name)
	{
		object n=null;
		if(abilityLandmarkRewindCount.ContainsKey(name))
		{
		 	n=abilityLandmarkRewindCount[name];
		}
		return  n;
	}

	public void resetAbilityLandmarkRewindCount()
	{
		// не знаю как сбросить обьект, перезаведу
		abilityLandmarkRewindCount.Clear();
		abilityLandmarkRewindCount = null;

		// Restores the same starting values the constructor sets.
		abilityLandmarkRewindCount = new Dictionary<string, object>(){
			{"Lightning",0},
			{"Teleport",0},
			{"Hellboy",0},
			{"Landmark",new int[] { 0, 0 }},
			{"Rewind",new int[] { 0, 0 }},
		};
	}

	public DateTime getLastLaunchDay()
	{
		return sharedData_.lastLaunchDay;
	}

	public void setLastLaunchDay()
	{
		// Uses local time, as firstStart does.
		sharedData_.lastLaunchDay = DateTime.Now;
	}
}
