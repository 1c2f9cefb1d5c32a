/*
 * Holds inspector-filled resource paths for towers, enemies and units, plus region and level
 * metadata, with lookups by name. Level indices are 1-based: GetLevelIndexByName gives position
 * plus one, or -1 when no level matches, and the index-based getters subtract one.
 */
using UnityEngine;

public class GameObjectsLibrary : MonoBehaviour {
	public string[] towers;
	public string[] enemies;
	public string[] units;
	
	public RegionMeta[] regions;
	public LevelMeta[] levels;

	private int? minHealth;
	private int? maxHealth;
	
	[System.Serializable]
	public class RegionMeta {
		public string regionName = string.Empty;
		public bool openByDefault = false;
		public int starsToUnlock = 5; 
	}
	
	[System.Serializable]
	public class LevelMeta {
		public string levelName = "Level";
		public string regionName = string.Empty;
		public bool openByDefault = false;

		public float originalDifficult = 0f; 
	}
	
	/// <summary>
	/// Maps "tower", "enemy" or "unit" to its path array; any other type gives null.
	/// </summary>
	public string[] getArray (string type)
	{
		string[] result = null;
		switch (type) {
		case "tower":
			result = towers;
			break;
		case "enemy":
			result = enemies;
			break;
		case "unit":
			result = units;
			break;
		default:
			{
				break;
			}
		}
		return result;
	}

    public void getMinMaxEnemyHealth(out int min, out int max)
    {
        // Returns the fixed bounds 135 and 1000 whatever the enemy lists hold.
        min = 135; 
        max = 1000; 
    }

	public LevelMeta getLevelByName(string levelName){
		int indexResult = GetLevelIndexByName (levelName);
		return indexResult == -1 ? null : levels[indexResult - 1];
	}

	/// <summary>
	/// The first level gives 1, and no match gives -1.
	/// </summary>
	public int GetLevelIndexByName (string lvlName)
	{
		int resultIndex = - 1;
		for (int i = 0; i < levels.Length; i++) {
			if (levels[i].levelName == lvlName) {
				resultIndex = (i + 1);
				break;
			}
		}
		return resultIndex;
	}

	/// <summary>
	/// Expects the 1-based index; 0 or anything above levels.Length throws.
	/// </summary>
	public LevelMeta GetLevelMetaByIndex(int lvlIndex){
		return levels[lvlIndex - 1];
	}

	public LevelMeta GetLevelMetaByName (string levelName)
	{
		// Unlike getLevelByName, an unknown name becomes index -2 here, which throws.
		return levels[GetLevelIndexByName(levelName) - 1];
	}

	public T getObjectByPath<T>(string path) where T : Component {
		return Resources.Load<GameObject>(path).GetComponent<T>();
	}
	
	public GameObject getObjectByPath(string path) {
		return Resources.Load<GameObject>(path);
	}
	
	public string getNameByPath (string path)
	{
		// Keeps the text after the last '/', so "a/b" gives "b"; with no slash, LastIndexOf gives
		// -1 and the whole path is kept.
		return path.Substring (path.LastIndexOf ('/') + 1);
	}
	
	/// <summary>
	/// Returns the first region with that name, or null.
	/// </summary>
	public RegionMeta getRegionByName (string regionName)
	{
		RegionMeta result = null;
		for (int i = 0; i < regions.Length; i++) {
			if (regions [i].regionName == regionName) {
				result = regions [i];
				break;
			}
		}
		return result;
	}
	
	void OnDestroy ()
	{
		enemies = null;
		units = null;
		towers = null;
	}
	
	public void Create ()
	{
	}

}
