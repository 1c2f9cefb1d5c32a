/*
 * Run from the Import context menu, it splits rawFile into lines, parses each into a name and an
 * id, finds the catalog achievement whose localized name matches and stores the id as its
 * android_id, then logs the updated catalog as JSON.
 */
using System;
using System.Diagnostics;
using UnityEngine;


public class GPGSAchieveImport : MonoBehaviour
{
    const string achieveNamePref = "achievement";

    public TextAsset rawFile;
    private string[] rawData;

    [ContextMenu("Import")]
    void importRawAchieveData()
    {
        loadRawData();
        prepareAllAchievements();
        UnityEngine.Debug.Log(Achievements.instance.SerializeAchievementsToString());
    }
	
    void loadRawData()
    {
        rawData = rawFile.text.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
    }

    void prepareAllAchievements()
    {
        string achieveID = string.Empty;
        string achieveName = string.Empty;
		
		var achieveList = Achievements.instance.ToList();
        foreach (string rawAchieve in rawData)
        {
            getDataFromRawAchieve(rawAchieve, out achieveID, out achieveName);
            // Catalog names are lowercased and stripped of spaces, !, ?, - and '; the parsed name
            // is only lowercased, so it must already lack those characters.
            var findAchieve = achieveList.Find(obj => obj.getName().ToLower().Replace(" ", string.Empty).Replace("!", string.Empty).Replace("?", string.Empty).Replace("-", string.Empty).Replace("'", string.Empty).Equals(achieveName.ToLower()));
            if (findAchieve != null)
            {
                Achievements.instance.setGoogleId(findAchieve, achieveID);
            }
        }
    }

    void getDataFromRawAchieve(string rawAchieve, out string achieveID, out string achieveName)
    {
        string[] aSplit = rawAchieve.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
        achieveID = string.Empty;
        achieveName = string.Empty;
        if (aSplit.Length == 2)
        {
            // Only lines with exactly two comma-separated fields are parsed: the name drops as
            // many leading characters as the prefix has (eleven), and the id drops the first
            // character and the last two of the second field. Other lines yield empty strings.
            achieveName = aSplit[0].Substring(achieveNamePref.Length);
            achieveID = aSplit[1].Substring(1, aSplit[1].Length - 3);
        }
    }
}
