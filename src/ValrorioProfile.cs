/*
 * Player profile stored as JSON: currencies, per-level grades, tower, kill, skill and counter
 * dictionaries and named lists; properties marked JsonIgnore are left out of the JSON.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using System.Security.Cryptography;


public class ValrorioProfile
{
	public enum ProfileType
	{
		Cached,
		Local,
		Cloud,
	}
    public enum State
    {
        Normal,
        New,
        Removed,
    }
	
	[JsonIgnoreAttribute]
	public string profileName {get;set;}
	
	[JsonIgnoreAttribute]
	public int totalStars
	{
		get
		{
            // Sums every grade slot of every level: grades {3, 2, 0, 0, 0} and {1, 0, 0, 0, 0}
            // give 6. Each level needs a non-null grades array, which TransferGrade ensures.
            int result = 0;
            LevelRecord lRecord = null;
            for (int i=0; i<levels.Count; ++i){
                lRecord = levels[i];
				for (int j=0; j<lRecord.grades.Length; ++j)
                    result += lRecord.grades[j];
			}
            return result;
		}
	}
	[JsonIgnoreAttribute]
	public bool downloaded {get;set;}
	[JsonIgnoreAttribute]
	public ProfileType profileType {get;set;}
	
	public bool synced;
		
	public State state = State.Normal;
	public string syncId;
	public string syncDeviceId;
		
	public float gold;//money
	public int souls;
	public float easyPlayPoints;
	
	public DateTime lastLaunchDay;
	/// <summary>
	/// Initialized to the current UTC tick count, in 100-nanosecond units.
	/// </summary>
	public long lastLaunchTimeMs = DateTime.UtcNow.Ticks;
	
	public List <LevelRecord> levels = new List <LevelRecord>();
	
	public Dictionary <string, int> buildedTowers  = new Dictionary<string, int>();
	public Dictionary <string, int> kills          = new Dictionary<string, int>();
	public Dictionary <string, int> skills         = new Dictionary<string, int>();
	public Dictionary <string, string[]> lists     = new Dictionary<string, string[]>();
	public Dictionary <string, int> counters       = new Dictionary<string, int>();

	
    public static ValrorioProfile fromJson(string json)
    {
		return JsonReader.Deserialize<ValrorioProfile>(json);
    }
    public string toJson()
    { 
        return JsonWriter.Serialize(this);
    }
    
    public ValrorioProfile copy()
    {
        // Round-trips through JSON, so the copy is built from new objects and the ignored
        // properties, such as profileName and profileType, get default values.
        return JsonReader.Deserialize<ValrorioProfile>(JsonWriter.Serialize(this));
    }
}

public class LevelRecord
{
    const int MAX_MODE_COUNT = 5;
    public string ident;
	public int grade;
    public int[] grades = new int[MAX_MODE_COUNT];
    
    public void TransferGrade()
    {
        if (grades == null)
            grades = new int[MAX_MODE_COUNT];
        // Moves a legacy single grade into slot 0: grade 3 becomes grades[0] = 3 and grade 0, so a
        // second call changes nothing.
        if (grade > 0) 
        {
            grades[0] = grade;
            grade = 0;
        }
    }
}
