/*
 * Keeps player profiles as encrypted JSON in a local folder and, when the cloud is available, in a
 * cloud document store, with an in-memory cache of loaded profiles and one selected profile. The
 * static constructor migrates legacy PlayerPrefs profiles into files, fills the cache, then
 * patches the cached profiles. Loading merges the cloud and local copies of each name, preferring
 * the cloud copy unless the local one has more "SoulGain". saveProfile writes the local file at
 * once and queues the cloud write on a task queue. Cloud store notifications reconcile the cache,
 * ask the user about profiles that vanished remotely, and reload the game when the selected
 * profile was changed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;

using JsonFx.Json;

using UnityEngine;


public class ProfilesManager
{
	// ====================================================================== //
	// = private fields
	// ====================================================================== //

	private const string OldProfileName = "Storage";
	/// <summary>
	/// Upper bound for the legacy index scan in profilesListKV, so at most this many "profileN"
	/// keys are read.
	/// </summary>
	public const int MaxProfile = 20;
	/// <summary>
	/// Device identifier, stamped into every saved profile as syncDeviceId and embedded in
	/// generated names; onDocumentStoreUpdated compares against it to tell whether another device
	/// last wrote the selected profile.
	/// </summary>
	private static string deviceId_;
	private static string localProfilesDirectory_;
	/// <summary>
	/// Cache of known profiles; loadProfiles replaces the whole list instead of editing it, so a
	/// list obtained earlier from getAllProfiles can go stale.
	/// </summary>
	private static List<ValrorioProfile> profilesCache_;
	/// <summary>
	/// The selected profile object; loadProfiles reuses this same instance for its name, so
	/// references held elsewhere stay current across reloads.
	/// </summary>
	private static ValrorioProfile selectedProfile_;
	/// <summary>
	/// Queue for cloud writes, cloud deletions and cache reloads; where two delegates are passed,
	/// the second holds follow-up steps such as the dialog and the list event.
	/// </summary>
	private static AsyncTaskQueue taskQueue_;

	// ====================================================================== //
	// = properties
	// ====================================================================== //

	public static string selectedProfileName { get { return selectedProfile_ == null ? null : selectedProfile_.profileName; } }

	public static event Action currentProfileHasChangedEvent;
	/// <summary>
	/// Raised after queryUpdate's reload and after onDocumentStoreUpdated's reconciliation;
	/// null-checked because it may have no subscribers.
	/// </summary>
	public static event Action profilesListUpdatedEvent;

	// ====================================================================== //
	// = Constructors/destructors
	// ====================================================================== //

	static ProfilesManager()
	{
		// Both collections must exist before the upgrade steps below read and add to them.
		profilesCache_ = new List<ValrorioProfile>();
		taskQueue_ = new AsyncTaskQueue();

		deviceId_ = SystemInfo.deviceUniqueIdentifier;
		// Creating the folder up front lets later File.Exists and WriteAllText calls assume it
		// exists.
		string dataPath = Path.Combine(Application.persistentDataPath, "profiles");
		Directory.CreateDirectory(dataPath);
		localProfilesDirectory_ = dataPath;

		// Order matters: legacy keys are first converted to files, updateImmediately then loads
		// those files into the cache, and only then can upgradeToFree and upgradePlayedTime walk
		// the cached profiles.
		upgradeToProfiles();
		updateImmediately();
		upgradeToFree();
		upgradePlayedTime();

		// Attached last, so the handler is registered only after the cache has been filled.
		VALRORIOCloud.instance.documentStoreUpdatedEvent += onDocumentStoreUpdated;
	}

	// ====================================================================== //
	// = private static methods
	// ====================================================================== //

	private static void upgradeToProfiles()
	{
		// Candidate PlayerPrefs keys: the single legacy "Storage" key plus each contiguous
		// "profileN" key found by profilesListKV.
		List<string> profiles = new List<string>();

		// old profile
		if (PlayerPrefs.HasKey(OldProfileName))
			profiles.Add(OldProfileName);

		// other profiles
		List<ValrorioProfile> profilesList = profilesListKV();
		for (int i = 0; i < profilesList.Count; i++)
			profiles.Add(profilesList[i].profileName);

		Debug.Log("There are " + profiles.Count + " old profiles");

		// work with all profiles
		for (int i = 0; i < profiles.Count; i++)
		{
			string profile = profiles[i];
			if (!PlayerPrefs.HasKey(profile)) continue;

			// load from old storage
			ValrorioProfile storage = loadProfileKV(profile);
			// Counter keys are normalized before the profile is written in the new format.
			UpdateFrom10(storage);

			// generate new name
			string newName = generateProfileName();
			if (string.IsNullOrEmpty(newName)) continue;

			// The legacy key name is replaced by a generated name; marking it downloaded allows
			// the save below, and marking it unsynced makes a later cloud refresh upload it rather
			// than treat it as removed.
			storage.profileName = newName;
			storage.downloaded = true;
			storage.synced = false;
			// Profiles without a launch time inherit the tick count of the old lastLaunchDay.
			if (storage.lastLaunchTimeMs == 0)
				storage.lastLaunchTimeMs = storage.lastLaunchDay.Ticks;

			saveProfileImmediately(storage);

			// Deleting the key after saving leaves nothing to convert on the next start;
			// PlayerPrefs.Save below persists the deletions.
			PlayerPrefs.DeleteKey(profile);
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Renames plural counter keys to singular. If the singular key already exists, the larger value
	/// is kept.
	/// </summary>
	private static void UpdateFrom10(ValrorioProfile storage)
	{
		// transfer achievements
		int value, current;
		// Example: with "AllComplete2Stars" = 7 and no "AllComplete2Star", current comes out as 0,
		// so "AllComplete2Star" becomes 7 and the plural key is removed; the three pairs are
		// handled the same way.
		if (storage.counters.TryGetValue("AllComplete1Stars", out value))
		{
			storage.counters.TryGetValue("AllComplete1Star", out current);
			storage.counters["AllComplete1Star"] = Math.Max(value, current);
			storage.counters.Remove("AllComplete1Stars");
		}

		if (storage.counters.TryGetValue("AllComplete2Stars", out value))
		{
			storage.counters.TryGetValue("AllComplete2Star", out current);
			storage.counters["AllComplete2Star"] = Math.Max(value, current);
			storage.counters.Remove("AllComplete2Stars");
		}

		if (storage.counters.TryGetValue("AllComplete3Stars", out value))
		{
			storage.counters.TryGetValue("AllComplete3Star", out current);
			storage.counters["AllComplete3Star"] = Math.Max(value, current);
			storage.counters.Remove("AllComplete3Stars");
		}
	}

	/// <summary>
	/// Converts each level's grade in every cached profile via TransferGrade, then writes each
	/// profile to disk and cloud synchronously.
	/// </summary>
	private static void upgradeToFree()
	{
		ValrorioProfile profile = null;
		for (int i = 0; i < profilesCache_.Count; ++i)
		{
			profile = profilesCache_[i];
			for (int j = 0; j < profile.levels.Count; ++j)
				profile.levels[j].TransferGrade();

			saveProfileImmediately(profile);
		}
	}

	/// <summary>
	/// Clamps a negative total time counter to zero in cached profiles; unlike upgradeToFree it
	/// changes only the in-memory copies.
	/// </summary>
	private static void upgradePlayedTime()
	{
		ValrorioProfile profile = null;
		for (int i = 0; i < profilesCache_.Count; ++i)
		{
			profile = profilesCache_[i];

			int timeSpend = 0;
			// TryGetValue leaves timeSpend at 0 when the counter is absent, so a missing counter
			// is left untouched.
			profile.counters.TryGetValue(StatisticsController.Counters.TimeSpendCommon.ToString(), out timeSpend);

			if (timeSpend < 0)
				profile.counters[StatisticsController.Counters.TimeSpendCommon.ToString()] = 0;
		}
	}

	/// <summary>
	/// Reads a PlayerPrefs profile stored as encrypted JSON and names it after its key; returns
	/// null when the key is absent.
	/// </summary>
	public static ValrorioProfile loadProfileKV(string profileName)
	{
		ValrorioProfile storage = null;
		if (PlayerPrefs.HasKey(profileName))
		{
			storage = deserialize<ValrorioProfile>(PlayerPrefs.GetString(profileName));
			storage.profileName = profileName;
			Debug.Log("Loading key-value profile: " + profileName + " (time: " + storage.lastLaunchTimeMs + ")");
		}
		return storage;
	}

	public static string makeProfileNameKV(int index)
	{
		return "profile" + index;
	}

	public static List<ValrorioProfile> profilesListKV()
	{
		List<ValrorioProfile> profiles = new List<ValrorioProfile>();
		// The scan stops at the first missing index: with keys profile0, profile1 and profile3,
		// only the first two are returned.
		for (int i = 0; i < MaxProfile; i++)
		{
			string profileName = makeProfileNameKV(i);
			if (!PlayerPrefs.HasKey(profileName)) break;

			profiles.Add(loadProfileKV(profileName));
		}

		return profiles;
	}

	private static T deserialize<T>(string encrypted) where T : class
	{
		// Stored text is decrypted first and then parsed as JSON; serialize applies the reverse
		// order.
		string raw = EncryptionController.decrypt(encrypted);
		return JsonReader.Deserialize<T>(raw);
	}

	private static string serialize<T>(T profile) where T : class
	{
		string serializedProfile = JsonWriter.Serialize(profile);
		string encrypted = EncryptionController.encrypt(serializedProfile);
		return encrypted;
	}

	// ---------------------------------------------------------------------- //

	public static string generateProfileName()
	{
		// Generated names always start with "profile", which listProfileFiles relies on to pick
		// profile files; the device id and current UTC ticks follow.
		return string.Concat("profile", deviceId_, DateTime.UtcNow.Ticks.ToString());
	}

	private static ValrorioProfile profileFromCache(string profileName)
	{
		for (int i = 0; i < profilesCache_.Count; ++i)
		{
			if (profilesCache_[i].profileName == profileName)
				return profilesCache_[i];
		}
		return null;
	}


	/// <summary>
	/// Returns -1 when no cached profile has the name; names are compared with ordinal string
	/// equality.
	/// </summary>
	private static int profileFromCacheIndex(string profileName)
	{
		for (int i = 0; i < profilesCache_.Count; ++i)
		{
			ValrorioProfile p = profilesCache_[i];
			if (p.profileName == profileName)
				return i;
		}
		return -1;
	}

	private static void removeFromCache(string profileName)
	{
		int profileIndex = profileFromCacheIndex(profileName);
		if (profileIndex != -1)
			profilesCache_.RemoveAt(profileIndex);
	}

	private static void addToCache(ValrorioProfile profile)
	{
		// Replaces an entry with the same name or appends, so this call never adds a second entry
		// for a name.
		int profileIndex = profileFromCacheIndex(profile.profileName);

		if (profileIndex != -1)
			profilesCache_[profileIndex] = profile;
		else
			profilesCache_.Add(profile);
	}

	// ---------------------------------------------------------------------- //

	private static List<string> listProfileFiles()
	{
		List<string> profileFiles = new List<string>();
		// Local names come first; cloud names are added only when not already listed, so each file
		// name appears once. Any file name containing "profile" anywhere counts.
		string[] localFiles = Directory.GetFiles(localProfilesDirectory_);
		for (int i = 0; i < localFiles.Length; i++)
		{
			string localFile = Path.GetFileName(localFiles[i]);
			if (!localFile.Contains("profile")) continue;
			profileFiles.Add(localFile);
		}

		if (CloudUtils.isCloudAvailable)
		{
			string[] cloudFiles = VALRORIOCloud.instance.listAllFiles();
			for (int i = 0; i < cloudFiles.Length; i++)
			{
				string cloudFile = Path.GetFileName(cloudFiles[i]);
				if (!cloudFile.Contains("profile")) continue;
				if (profileFiles.Contains(cloudFile)) continue;
				profileFiles.Add(cloudFile);
			}
		}

		return profileFiles;
	}

	// ---------------------------------------------------------------------- //

	private static void loadProfiles()
	{
		List<string> profiles = listProfileFiles();
		List<ValrorioProfile> result = new List<ValrorioProfile>();

		// to avoid resolution, use already selected profile
		ValrorioProfile alreadySelectedProfile = selectedProfile_;

		for (int i = 0; i < profiles.Count; i++)
		{
			string profile = profiles[i];
			ValrorioProfile storage = loadProfile(profile);

			if (alreadySelectedProfile != null && storage.profileName == alreadySelectedProfile.profileName)
				result.Add(alreadySelectedProfile);
			else
				result.Add(storage);
		}

		profilesCache_ = result;
	}

	// ---------------------------------------------------------------------- //

	private static void saveProfiles()
	{
		for (int i = 0; i < profilesCache_.Count; ++i)
			saveProfileInternal(profilesCache_[i]);
	}

	private static List<ValrorioProfile> profilesList()
	{
		return profilesCache_;
	}

	// ---------------------------------------------------------------------- //

	private static string makeLocalProfilePath(string profileName)
	{
		// Profile names are used directly as file names inside the profiles folder.
		string path = Path.Combine(localProfilesDirectory_, profileName);
		Debug.Log("Local profile file name: " + path);

		return path;
	}

	private static int profileScores(ValrorioProfile profile)
	{
		// Returns the "SoulGain" counter, or 0 when counters are null or lack it.
		int scores = 0;
		if (profile.counters != null)
			profile.counters.TryGetValue("SoulGain", out scores);

		return scores;
	}

	private static ValrorioProfile loadProfile(string profileName)
	{
		ValrorioProfile profile = loadCloudProfile(profileName);

		if (profile != null)
		{
			ValrorioProfile local = loadLocalProfile(profileName);
			if (local != null)
			{
				int localSouls = profileScores(local);
				int remoteSouls = profileScores(profile);

				// you can't cheat by changing file
				// so you can't loose any souls
				// even you offline
				if (localSouls > remoteSouls)
				{
					profile = local;
					Debug.Log("Local profile has been selected instead of remote. (localSouls > remoteSouls)");
				}
			}

			Debug.Log("Loading profile: " + profileName + " (time: " + profile.lastLaunchTimeMs + ")");
		}
		else
		{
			// Without a downloaded cloud copy, the cached instance is reused first, then the local
			// file; a name with neither gets a placeholder with downloaded = false, which every
			// save method refuses to write.
			profile = profileFromCache(profileName);
			if (profile == null)
				profile = loadLocalProfile(profileName);

			if (profile == null)
				profile = new ValrorioProfile { profileName = profileName, downloaded = false };
		}

		return profile;
	}

	private static ValrorioProfile loadCloudProfile(string profileName)
	{
		if (!CloudUtils.isCloudAvailable) return null;

		ValrorioProfile profile = null;
		// A file that exists in the cloud but is not yet downloaded is treated as having no cloud
		// copy.
		if (VALRORIOCloud.instance.exists(profileName) && VALRORIOCloud.instance.isFileDownloaded(profileName))
		{
			string binStr = VALRORIOCloud.instance.readAllText(profileName);
			profile = deserialize<ValrorioProfile>(binStr);

			profile.profileName = profileName;

			profile.downloaded = true;
			// Cloud-loaded copies are marked synced; onDocumentStoreUpdated treats a synced
			// profile missing from the store as deleted elsewhere.
			profile.synced = true;

			profile.profileType = ValrorioProfile.ProfileType.Cloud;
		}
		return profile;
	}

	private static ValrorioProfile loadLocalProfile(string profileName)
	{
		ValrorioProfile profile = null;
		string localFileName = makeLocalProfilePath(profileName);

		if (File.Exists(localFileName))
		{
			string binStr = File.ReadAllText(localFileName);
			profile = deserialize<ValrorioProfile>(binStr);

			profile.profileName = profileName;

			// synced keeps whatever value was serialized in the local file.
			profile.downloaded = true;

			profile.profileType = ValrorioProfile.ProfileType.Local;
		}
		return profile;
	}

	// ---------------------------------------------------------------------- //

	private static void saveProfileInternal(ValrorioProfile profile)
	{
		Debug.Log("Saving profile: " + profile.profileName);

		if (!profile.downloaded)
		{
			Debug.Log("Saving profile that is not downloaded! " + profile.profileName);
			return;
		}

		// Both writes run synchronously on the caller's thread, unlike saveProfile, which queues
		// the cloud write.
		saveLocalProfile(profile);
		saveCloudProfile(profile);
	}

	private static void saveLocalProfile(ValrorioProfile profile)
	{
		if (!profile.downloaded)
		{
			Debug.Log("Saving profile that is not downloaded! " + profile.profileName);
			return;
		}

		string localFileName = makeLocalProfilePath(profile.profileName);
		// Stamped before serializing so the stored copy records which device wrote it.
		profile.syncDeviceId = deviceId_;
		string serializedProfile = serialize(profile);
		File.WriteAllText(localFileName, serializedProfile);
	}

	private static void saveCloudProfile(ValrorioProfile profile)
	{
		// Returns silently when the cloud is unavailable; the local file still holds the data.
		if (!CloudUtils.isCloudAvailable) return;

		if (!profile.downloaded)
		{
			Debug.Log("Saving profile that is not downloaded! " + profile.profileName);
			return;
		}

		profile.syncDeviceId = deviceId_;
		string serializedProfile = serialize(profile);
		VALRORIOCloud.instance.writeAllText(profile.profileName, serializedProfile);
	}

	// ---------------------------------------------------------------------- //

	private static void removeLocalProfile(string profileName)
	{
		string localFileName = makeLocalProfilePath(profileName);
		if (File.Exists(localFileName))
			File.Delete(localFileName);
	}

	private static void removeCloudProfile(string profileName)
	{
		if (CloudUtils.isCloudAvailable && VALRORIOCloud.instance.exists(profileName))
			VALRORIOCloud.instance.delete(profileName);
	}

	// ---------------------------------------------------------------------- //

	private static void onDocumentStoreUpdated(List<string> documentNames_)
	{
		// when query is finished
		// it returns not real file names, so we query again
		bool shouldReload = false;
		// The notification's own list is ignored; names are re-read from the store listing and
		// reduced to file names to match profile names.
		List<string> documentNames = new List<string>();
		string[] files = VALRORIOCloud.instance.listAllFiles();
		for (int i = 0; i < files.Length; ++i)
			documentNames.Add(Path.GetFileName(files[i]));

		List<ValrorioProfile> removedProfiles = new List<ValrorioProfile>();

		// Captured now so the background check and the dialog callbacks all compare against the
		// profile selected when the notification arrived.
		string current = selectedProfileName;

		Debug.Log("DocumentStoreUpdated : " + string.Join(", ", documentNames.ToArray()));

		for (int i = 0; i < profilesCache_.Count; i++ )
		{
			ValrorioProfile p = profilesCache_[i];
			// Placeholders are skipped since they have no local data to keep or upload.
			if (!p.downloaded) continue;

			if (!documentNames.Contains(p.profileName))
			{
				// we expect that you don't change any profiles without network
				// and then turn network on
				// we also expect that profile not needed anymore when profile hasn't been removed from any device
				if (p.synced)
				{
					Debug.Log(string.Format("Profile {0} has been removed!", p.profileName));
					removedProfiles.Add(p);
				}
				else
				{
					// to avoid ugly logic, if profile does not downloaded yet
					// let's mark it as removed, and if there is no removed activity, resend it to server
					Debug.Log(string.Format("Profile {0} has not ever been synced, so let's send it to cloud!", p.profileName));
					// saveProfile writes the local file and queues the cloud upload, so the
					// profile reappears in the store.
					saveProfile(p);
				}
			}
		}

		// shouldReload is set in the first delegate and read in the second and in the dialog
		// callbacks, all through the same captured variable.
		taskQueue_.executeAsyncTask(
		// background thread
		delegate()
		{
			// if we are using the profile
			// and profile has changed on other device
			// game must reload
			if (!string.IsNullOrEmpty(current))
			{
				ValrorioProfile p = documentNames.Contains(current) ? loadProfile(current) : null;
				// Reload when the selected profile is gone from the store or its stored copy was
				// last saved under another device id.
				if (p == null || p.syncDeviceId != deviceId_)
					shouldReload = true;
			}

			// queryUpdate queues its own reload of the cache and another profilesListUpdatedEvent.
			queryUpdate();
		},
		delegate()
		{
			// if there is conflict, we cannot simply remove them
			// so should ask to user
			if (removedProfiles.Count > 0)
			{
				// Remote removals are applied only after the user chooses; until then the profiles
				// stay in the cache.
				Dialog_iCloud dialog = Dialog_iCloud.Create();
				dialog.OnDeleteAction = () =>
				{
					for (int i = 0; i < removedProfiles.Count; i++)
					{
						ValrorioProfile removedProfile = removedProfiles[i];

						string profileName = removedProfile.profileName;
						// Only the cache entry and local file are removed here, since the cloud
						// copy is already absent.
						removeFromCache(profileName);
						removeLocalProfile(profileName);
					}

					if (shouldReload)
						reloadGame();
				};

				dialog.OnCancelAction = () =>
				{
					for (int i = 0; i < removedProfiles.Count; i++)
					{
						ValrorioProfile removedProfile = removedProfiles[i];

						string oldProfileName = removedProfile.profileName;

						// if it is selected profile, don't reload game
						if (removedProfile.profileName == current)
							shouldReload = false;

						// regenerate profile name
						removedProfile.profileName = generateProfileName();
						// Saving under a fresh generated name uploads the data as a new document;
						// the local file under the old name is then deleted. Keeping the selected
						// profile this way cancels the pending reload.
						saveProfile(removedProfile);
						removeLocalProfile(oldProfileName);
					}

					queryUpdate();

					if (shouldReload)
						reloadGame();
				};
			}
			else if (shouldReload)
			{
				reloadGame();
			}

			// Raised as soon as the dialog is created, before the user answers.
			if (profilesListUpdatedEvent != null)
				profilesListUpdatedEvent();
		});
	}

	private static void reloadGame()
	{
		resetSelectedProfile();
		TheGame.firstLaunch = true;
		TheGame.LoadLevel("MainMenu");
	}

	// ====================================================================== //
	// = public static methods
	// ====================================================================== //

	public static void updateImmediately()
	{
		loadProfiles();
	}

	/// <summary>
	/// Reloads the cache through the task queue and raises profilesListUpdatedEvent afterwards;
	/// updateImmediately does the same load on the caller's thread without the event.
	/// </summary>
	public static void queryUpdate()
	{
		taskQueue_.executeAsyncTask(
		// background thread
		delegate()
		{
			updateImmediately();
		},
		delegate()
		{
			if (profilesListUpdatedEvent != null)
				profilesListUpdatedEvent();
		});
	}

	public static List<ValrorioProfile> getAllProfiles()
	{
		// Returns the live cache list, not a copy.
		return profilesCache_;
	}

	// ---------------------------------------------------------------------- //

	public static ValrorioProfile createNewProfile()
	{
		string name = ProfilesManager.generateProfileName();
		ValrorioProfile profile = new ValrorioProfile();
		profile.profileName = name;
		profile.downloaded = true;

		// Added to the cache before saving so selectProfile can find it right away.
		profilesCache_.Add(profile);
		saveProfile(profile);

		return profile;
	}

	public static ValrorioProfile selectProfile(string profileName)
	{
		if (string.IsNullOrEmpty(profileName))
			return null;

		ValrorioProfile profile = profileFromCache(profileName);
		// Only cached, downloaded profiles can be selected; unknown names and placeholders return
		// null and leave the current selection unchanged.
		if (profile == null || !profile.downloaded)
			return null;

		selectedProfile_ = profile;
		// Stores current UTC ticks, the same unit upgradeToProfiles copies from
		// lastLaunchDay.Ticks.
		selectedProfile_.lastLaunchTimeMs = DateTime.UtcNow.Ticks;
		saveProfile(selectedProfile_);

		return profile;
	}

	public static void resetSelectedProfile()
	{
		selectedProfile_ = null;
	}

	public static void saveProfileImmediately(ValrorioProfile profile)
	{
		saveProfileInternal(profile);
	}

	public static void saveProfile(ValrorioProfile profile)
	{
		Debug.Log("Saving profile: " + profile.profileName);

		if (!profile.downloaded)
		{
			Debug.Log("Saving profile that is not downloaded! " + profile.profileName);
			return;
		}

		// Same guard as saveProfileInternal, but only the local write happens now.
		saveLocalProfile(profile);

		// The profile is passed as the task argument; the cloud write serializes whatever state
		// the object has when the task runs.
		taskQueue_.executeAsyncTask(delegate(object o)
		{
			// background thread
			saveCloudProfile((ValrorioProfile)o);
		}, profile);
	}

	public static void removeProfile(string profileName)
	{
		// Clearing the selection first keeps selectedProfile_ from pointing at a removed profile;
		// the local file and cache entry go at once, while the cloud deletion is queued.
		if (profileName == selectedProfileName)
			selectedProfile_ = null;

		removeLocalProfile(profileName);
		removeFromCache(profileName);

		taskQueue_.executeAsyncTask(delegate(object o)
		{
			// background thread
			removeCloudProfile((string)o);
		}, profileName);
	}

	public static void removeProfile(ValrorioProfile profile)
	{
		removeProfile(profile.profileName);
	}

	public static ValrorioProfile getSelectedProfile()
	{
		return selectedProfile_;
	}
}
