/*
 * Keeps the achievement catalog loaded from a JSON resource, records earned achievements in the
 * statistics list, grants their souls and shows each one in a lazily created popup window. Awards
 * arrive through completeAchieve, either by identifier or when a counter crosses thresholds. Each
 * newly recorded award is queued, and the queue head is the one on screen until the window's
 * showed event dequeues it and shows the next or closes the window. It also builds icons with
 * difficulty overlays and reports earned achievements and counter progress to the game service
 * under each entry's android_id.
 */
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using JsonFx.Json;


public class Achievements {
	
	/// <summary>
	/// One catalog entry deserialized from JSON; stat_name and stat_count give the counter and
	/// threshold that award it, and award_souls the souls granted.
	/// </summary>
	public class Achievement
	{
		public string ident = string.Empty;
		public string stat_name = string.Empty;
		public int stat_count = 0;
		public bool showProgress = true;
		public int award_souls = 0;
		public int award_points = 0;
		public string gameType = string.Empty;
		
		public string android_id = string.Empty;
		
		public string getName()
		{
			// For ident "Slayer" the localization key is "[Slayer/Name]".
			return TheGame.localization.getLocalizedString("["+ident+"/Name]");
		}
		
		public bool GameTypeIsCorrect()
		{
			// An empty gameType matches every build; otherwise it must equal the build's gameType.
			if(gameType != string.Empty && gameType != TheGame.buildConfiguration.gameType)
			{
				return false;
			}
			return true;
		}
	}

    private const string achievePath = "Achievements/Achievements";
    private const string achieveWindowPath = "Achievements/AchievementWindow";
    private const string achieveIconsPath = "Achievements/AchieveIcons";

    private UnityEngine.GameObject achieveWindow_;
    private UnityEngine.GameObject achieveIcon_;

	private AchievementsDatabase achieveDB = new AchievementsDatabase();
	private Queue<Achievement> completeAchieveQueue = new Queue<Achievement>();

    private GameObject achieveWindow
    {
        get 
        {
            if (achieveWindow_ == null)
            {
                // The window is created on first use and the showed handler is subscribed only
                // here, so it is attached once per window instance.
                achieveWindow_ = GameObject.Instantiate(Resources.Load(achieveWindowPath) as GameObject) as GameObject;
                achieveWindow_.GetComponent<GUI_AchieveWindow>().onAchieveShowed += onCompleteShowAchieve;
            }
            return achieveWindow_;
        }
    }

    public UnityEngine.GameObject achieveIcon
    {
        get
        {
            if (achieveIcon_ == null)
            {
                achieveIcon_ = createNewIcon();
            }
            return achieveIcon_;
        }
    }

	private static Achievements instance_ = null;

	public static Achievements instance{
		get{
			if(instance_ == null){
				instance_ = new Achievements();
				// The JSON resource replaces the empty database from the field initializer;
				// nothing is loaded until instance is first read.
				instance_.achieveDB = JsonReader.Deserialize<AchievementsDatabase>(( Resources.Load(achievePath) as TextAsset ).text);
			}
			return instance_;
		}
	}

    private UnityEngine.GameObject createNewIcon()
    {
        return GameObject.Instantiate(Resources.Load(achieveIconsPath) as GameObject) as GameObject;
    }

    public UnityEngine.GameObject setAchievementIcon(string achieveIdent, UnityEngine.GameObject parent, UnityEngine.GameObject icon = null, UnityEngine.Material disableMaterial = null)
    {
        if (icon == null)
        {
            icon = createNewIcon();
        }

        // The last five characters select the difficulty: "Slayer_Hell" gives base "Slayer" with
        // an "Inferno" overlay, "Slayer_Hard" a "Hardcore" one, and any other ending shows the
        // whole ident as the base animation with the overlay child hidden. The identifier must be
        // at least five characters long, or Substring throws.
        string achieveDifficult = achieveIdent.Substring(achieveIdent.Length - 5);
        string achieveBaseIdent = achieveIdent;

        if (achieveDifficult == "_Hard" || achieveDifficult == "_Hell")
        {
            achieveBaseIdent = achieveIdent.Substring(0, achieveIdent.Length - 5);
        }
        else
        {
            achieveDifficult = string.Empty;
        }

        var icon_anim = icon.GetComponent<PackedSprite>();
        var icon_anim_base = icon_anim.GetAnim(achieveBaseIdent);
        if (icon_anim_base != null)
        {
            icon_anim.DoAnim(icon_anim_base);
        }

        // Unearned achievements get disableMaterial on the base sprite here and on the overlay
        // layer below, so both look disabled.
        if (!checkAchieve(achieveIdent) && disableMaterial != null)
        {
            icon_anim.renderer.material = disableMaterial;
        }

        // From here icon_anim refers to the AddLayer child sprite, not the base sprite.
        icon_anim = Utils.bindObject<PackedSprite>("AddLayer", icon_anim.transform);

        if (achieveDifficult != string.Empty)
        {
            icon_anim.gameObject.SetActive(true);
            var icon_anim_diff = icon_anim.GetAnim(achieveDifficult == "_Hard" ? "Hardcore" : "Inferno");
            if (icon_anim_diff != null)
            {
                icon_anim.DoAnim(icon_anim_diff);
            }
        }
        else
        {
            icon_anim.gameObject.SetActive(false);
        }

        if (!checkAchieve(achieveIdent) && disableMaterial != null)
        {
            icon_anim.renderer.material = disableMaterial;
        }

        icon.transform.parent = parent.transform;
        icon.transform.localPosition = Vector3.zero;

        return icon;
    }

	public bool checkAchieve(string achieveIdent){
		return StatisticsController.instance.containValueInList(StatisticsController.Lists.Achievements, achieveIdent);
	}
	
	public void synthAchievesWithGC()
	{
		foreach (Achievement achieve in achieveDB.achievements)
		{
			string achieveID = achieve.ident;
											// The reported id is the entry's android_id, while the
											// ident is still what is looked up in the statistics
											// list.
											achieveID = achieve.android_id;
			
			if (StatisticsController.instance.containValueInList (StatisticsController.Lists.Achievements, achieve.ident))
			{
				TheGame.gameService.ReportAchievement (achieveID, 100);
			}
			else
			{
				// Unearned entries with a threshold above one report the current counter value
				// against stat_count as progress.
				if (achieve.stat_count > 1 && achieve.stat_count != 0)
				{
					TheGame.gameService.ReportAchievement (achieveID, StatisticsController.instance.getCounterValue(achieve.stat_name), achieve.stat_count);
				}
			}
		}
	}
		
	public void CompleteAllAchievements()
	{
		foreach (Achievement achieve in achieveDB.achievements)
		{
			completeAchieve(achieve);
		}
	}
	
	public void completeAchieve(string stat_name, int oldValue, int addValue)
	{
		// Matches thresholds in the range (oldValue, oldValue + addValue]: going from 8 by 3
		// awards thresholds 9, 10 and 11 but not 8, so each threshold fires as the counter crosses
		// it.
		Achievement[] each_achieve = Array.FindAll(ToArray(), ((Achievement obj) => {return obj.stat_name == stat_name && obj.stat_count>oldValue && obj.stat_count<=oldValue+addValue;} )  );
		
		foreach (Achievement achieve in each_achieve)
		{
			completeAchieve(achieve);
		}	
	}
	
	public void completeAchieve(string achieveID)
	{
		Achievement achieve = Array.Find(ToArray(), ((Achievement obj) => {return obj.ident == achieveID;} )  );
		if(achieve != null)
		{
			completeAchieve(achieve);
		}
	}
	
	
	void completeAchieve(Achievement achieve)
	{
		if(!achieve.GameTypeIsCorrect())
		{
			return;
		}
		// The award steps run only when addToList returns true for this ident.
		if (StatisticsController.instance.addToList (StatisticsController.Lists.Achievements, achieve.ident))
		{
			completeAchieveQueue.Enqueue(achieve);
			
			// A count of one means nothing is on screen, so this one is shown now; otherwise it
			// waits for onCompleteShowAchieve.
			if (completeAchieveQueue.Count == 1)
			{
				showAchieve(completeAchieveQueue.Peek());
			}
			
			StatisticsController.instance.Souls += achieve.award_souls;
			if (GameSettings.instance != null)
			{
				// Slot 0 counts achievements earned on this level and slot 1 sums their souls.
				GameSettings.instance.achievementsSoulsOnThisLevel[0] += 1;
                GameSettings.instance.achievementsSoulsOnThisLevel[1] += achieve.award_souls;
			}
			StatisticsController.instance.addOtherCounter(StatisticsController.Counters.AchievementsCount, 1);
					
			stat_SoulGain(achieve.award_souls);
			
			VALRORIOSocial.FacebookPostAction(VALRORIOSocial.OGActions.Earn, VALRORIOSocial.OGTypes.Achievement, achieve.ident, "achievements/" + achieve.ident + ".jpg", false);
		}
	}
		
	void showAchieve(Achievement achieve)
	{	
		achieveWindow.GetComponent<GUI_AchieveWindow>().showAchieve(achieve);
	}
	
	void onCompleteShowAchieve()
	{
		// The head is the achievement that was just shown, so it is removed before the next one is
		// shown.
		completeAchieveQueue.Dequeue();
		if(completeAchieveQueue.Count != 0)
		{
			showAchieve(completeAchieveQueue.Peek());
		}
		else
		{
			achieveWindow.GetComponent<GUI_AchieveWindow>().CloseAchieve();
		}
	}
		
	public List<Achievement> ToList()
	{
		// Returns the live catalog list, so changes made through it, such as setGoogleId, change
		// the catalog itself.
		return achieveDB != null ? achieveDB.achievements : null;
	}
	
	public Achievement[] ToArray()
	{
		return achieveDB != null ? achieveDB.achievements.ToArray() : null;
	}
	
	public Achievement this[int index]
    {
        get
        {
            return achieveDB != null && index >= 0 && index < achieveDB.achievements.Count ? achieveDB.achievements[index] : null;
        }
    }
	
	public int Count{
        get
        {
            // -1 signals that no database is loaded, as distinct from an empty catalog.
            return achieveDB != null ? achieveDB.achievements.Count : -1;
        }
    }

    public void setGoogleId(Achievement achieve, string newId)
    {
		UnityEngine.Debug.Log(newId);
        achieve.android_id = newId;
    }

    private class AchievementsDatabase
    {
        public List<Achievement> achievements = new List<Achievement>();
    }

    /// <summary>
    /// Writes the whole catalog, including android_id values changed at runtime, to JSON.
    /// </summary>
    public string SerializeAchievementsToString()
    {
        return JsonWriter.Serialize(achieveDB);
    }

	protected virtual void stat_SoulGain(int amount)
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGain, amount);
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGainForAchievements, amount);
	}
}
