using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Merges local and cloud profile lists keyed by syncId, resolving New, Normal and Removed states.
/// </summary>
public class SyncProfiles {
    private static readonly System.Random rnd_ = new System.Random();

    /// <summary>
    /// Adds the profile to list.
    /// </summary>
    /// <param name="list">List.</param>
    /// <param name="profile">Profile.</param>
    private static void addProfileToList(List<ValrorioProfile> list, ValrorioProfile profile)
    {
        // Profiles are renamed by their position in the result: the third one added becomes
        // "profile2". Names therefore change on every sync.
        profile.state = ValrorioProfile.State.Normal;
        profile.profileName = "profile" + list.Count;
        list.Add(profile);
    }
    
    public static ValrorioProfile bestProfile(ValrorioProfile profile1, ValrorioProfile profile2)
    {
        // On equal launch times the first argument wins, which is the master.
        return profile1.lastLaunchTimeMs >= profile2.lastLaunchTimeMs ? profile1 : profile2;
    }
    
    /// <summary>
    /// Combines ticks and a random number to make clashes between devices unlikely, but uniqueness
    /// is not guaranteed.
    /// </summary>
    public static string uid()
    {
        return DateTime.UtcNow.Ticks.ToString() + rnd_.Next().ToString();
    }

    /// <summary>
    /// Sync the master driven.
    /// </summary>
    /// <returns>The profiles can't sync count.</returns>
    /// <param name="master">Master.</param>
    /// <param name="driven">Driven.</param>
    /// <param name="result">Result.</param>
    /// <param name="masterIsCloud">If set to <c>true</c> master is cloud.</param>
    /// <param name="dontDeleteLocal">If set to <c>true</c> dont delete local or removed on another device.</param>
    public static int syncMasterDriven(Dictionary<string, ValrorioProfile> master, Dictionary<string, ValrorioProfile> driven, List<ValrorioProfile> result, bool masterIsCloud = false, bool dontDeleteLocal = true)
    {
        var profilesCantSyncCount = 0;
        // Iterates over a copy of the keys because entries are removed from master inside the
        // loop. A Normal profile whose driven copy is Removed is left in both maps, so the second
        // pass, with the roles swapped, sees it as Removed and drops it. Returns how many
        // local-only Normal profiles were dropped.
        var masterKeys = master.Keys.ToList<string>();
        foreach (var key in masterKeys)
        {
            var masterProfile = master[key];
            ValrorioProfile drivenProfile = null;
            driven.TryGetValue(key, out drivenProfile);

            //check master state
            switch (masterProfile.state)
            {
                case ValrorioProfile.State.Normal:
                {   //(N, IGNORE) or (N, N) or (N, R)
                    if (drivenProfile != null)
                    {
                        //(N, N)
                        if (drivenProfile.state != ValrorioProfile.State.Removed)
                        {
                            addProfileToList(result, bestProfile(masterProfile, drivenProfile));
                            driven.Remove(key);
                            master.Remove(key);
                        }
                    }
                    else
                    {   //(N, IGNORE)
                        // A Normal profile that exists only in the cloud is taken as it is.
                        if (masterIsCloud)
                        {   //master is cloud
                            addProfileToList(result, masterProfile);
                        }
                        else
                        {   //master is local
                            // A local Normal profile with no cloud copy was removed on another
                            // device. It survives, with a fresh syncId, only when dontDeleteLocal
                            // is set.
                            if (dontDeleteLocal)
                            {   //dont delete local
                                masterProfile.state = ValrorioProfile.State.Normal;
                                masterProfile.syncId = uid();
                                addProfileToList(result, masterProfile);
                            }
                            else
                            {   //delete profile
                                profilesCantSyncCount++;
                            }
                        }
                        master.Remove(key);
                    }
                    break;
                }
                // A New profile is added whatever the other side holds, and any copy with the same
                // key is discarded.
                case ValrorioProfile.State.New:
                {   //(N, N)
                    addProfileToList(result, masterProfile);
                    master.Remove(key);
                    if (drivenProfile != null)
                    {
                        driven.Remove(key);
                    }
                    break;
                }
                // Removed wins: the profile is dropped from both sides and never reaches the
                // result.
                case ValrorioProfile.State.Removed:
                {   //(R, ...)
                    //Просто нечего делать - удаляем объект в локальное базе
                    master.Remove(key);
                    if (drivenProfile != null)
                    {   //и, если есть, из коллекции в облаке
                        driven.Remove(key);
                    }
                    break;
                }
            }
        }
        return profilesCantSyncCount;
    }

    /// <summary>
    /// Updates the local profile.
    /// </summary>
    /// <returns>The local profile.</returns>
    /// <param name="profile">Profile.</param>
    private static ValrorioProfile updateLocalProfile(ValrorioProfile profile)
    {
        // A local profile without a syncId has never been synced, so it becomes New. A cloud
        // profile without one becomes Normal instead.
        if (string.IsNullOrEmpty(profile.syncId))
        {
            profile.syncId = uid();
            profile.state = ValrorioProfile.State.New;
        }
        return profile;
    }
    
    private static ValrorioProfile updateCloudProfile(ValrorioProfile profile)
    {
        if (string.IsNullOrEmpty(profile.syncId))
        {
            profile.syncId = uid();
            profile.state = ValrorioProfile.State.Normal;
        }
        return profile;
    }

    /// <summary>
    /// This is a dry run on copies, so the inputs stay untouched. It counts the local profiles that
    /// a sync with dontDeleteLocal false would drop.
    /// </summary>
    public static int estimateLocalRemoves(IEnumerable<ValrorioProfile> localProfilesListSrc, IEnumerable<ValrorioProfile> cloudProfilesListSrc)
    {
        var profilesCantSyncCount = 0;
        
        //Make clones
        var localProfilesListClones = localProfilesListSrc.Select<ValrorioProfile, ValrorioProfile>(x => x.copy());
        var cloudProfilesListClones = cloudProfilesListSrc.Select<ValrorioProfile, ValrorioProfile>(x => x.copy());
        
        //Remove empty
        var localProfilesList = localProfilesListClones.Where<ValrorioProfile>(x => (!(string.IsNullOrEmpty(x.syncId) && x.state == ValrorioProfile.State.Removed))).ToList<ValrorioProfile>();
        
        //Update local & cloud profiles - add syncId for new profiles
        localProfilesList = localProfilesList.Select<ValrorioProfile, ValrorioProfile>(x => updateLocalProfile(x)).ToList<ValrorioProfile>();
        var cloudProfilesList = cloudProfilesListClones.Select<ValrorioProfile, ValrorioProfile>(x => updateCloudProfile(x)).ToList<ValrorioProfile>();
        
        //Transform lists to dictionaries
        var localProfilesDict = localProfilesList.ToDictionary<ValrorioProfile, string>(x => x.syncId);
        var cloudProfilesDict = cloudProfilesList.ToDictionary<ValrorioProfile, string>(x => x.syncId);
        
        //Make magic!
        var mergedProfileList = new List<ValrorioProfile>();

        // Cloud goes first as master. The second pass handles whatever remains on the local side.
        profilesCantSyncCount += syncMasterDriven(cloudProfilesDict, localProfilesDict, mergedProfileList, masterIsCloud: true, dontDeleteLocal:false);
        profilesCantSyncCount += syncMasterDriven(localProfilesDict, cloudProfilesDict, mergedProfileList, masterIsCloud: false, dontDeleteLocal:false);
        
        return profilesCantSyncCount;
    }

    /// <summary>
    /// Does the sync.
    /// </summary>
    /// <returns>The sync.</returns>
    /// <param name="localProfilesList">Local profiles list.</param>
    /// <param name="cloudProfilesList">Cloud profiles list.</param>
    /// <param name="dontDeleteLocal">If set to <c>true</c> dont delete local.</param>
    public static IEnumerable<ValrorioProfile> doTheSync(IEnumerable<ValrorioProfile> localProfilesList, IEnumerable<ValrorioProfile> cloudProfilesList, bool dontDeleteLocal = false)
    {
        //Remove empty
        var localProfilesList1 = localProfilesList.Where<ValrorioProfile>(x => (!(string.IsNullOrEmpty(x.syncId) && x.state == ValrorioProfile.State.Removed))).ToList<ValrorioProfile>();
        
        //Update local & cloud profiles - add syncId for new profiles
        localProfilesList1 = localProfilesList1.Select<ValrorioProfile, ValrorioProfile>(x => updateLocalProfile(x)).ToList<ValrorioProfile>();
        var cloudProfilesList1 = cloudProfilesList.Select<ValrorioProfile, ValrorioProfile>(x => updateCloudProfile(x)).ToList<ValrorioProfile>();

        //Transform lists to dictionaries
        var localProfilesDict = localProfilesList1.ToDictionary<ValrorioProfile, string>(x => x.syncId);
        var cloudProfilesDict = cloudProfilesList1.ToDictionary<ValrorioProfile, string>(x => x.syncId);
        
        //Make magic!
        var mergedProfileList = new List<ValrorioProfile>();
       
        syncMasterDriven(cloudProfilesDict, localProfilesDict, mergedProfileList, masterIsCloud: true, dontDeleteLocal: dontDeleteLocal);
        syncMasterDriven(localProfilesDict, cloudProfilesDict, mergedProfileList, masterIsCloud: false, dontDeleteLocal: dontDeleteLocal);

        return mergedProfileList;
    }
}
