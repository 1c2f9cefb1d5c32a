/*
 * Works out the souls a player earns at the end of a level and shows the matching victory or
 * defeat dialog. getOverallAward picks the award types for the outcome and game mode. It turns
 * each type into a points count and a souls amount, then adds the mode's souls bonus on a win.
 * openDialog stores those awards and the star count, freezes the GUI and camera zoom, and after a
 * delay showWindow loads the dialog prefab. asyncOpen runs only once the dialog's materials have
 * loaded, and it reads currentSoulsBonus, which only getOverallAward sets, so getOverallAward must
 * run before openDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class Awards : MonoBehaviour {
    private const string VictorySoftcorePath = "GUI/Dialogs/Menu_Victory";
    private const string DefeatSoftcorePath = "GUI/Dialogs/Menu_Defeat";
    private const string VictoryHardcorePath = "GUI/Dialogs/Menu_Victory_Hardcore";
    private const string DefeatHardcorePath = "GUI/Dialogs/Menu_Defeat_Hardcore";

	public enum AwardType {
		Kills = 0,
		Gold = 1,
		Health = 2,
        Stars = 3,
        Achievements = 4
		}

	public enum AwardMode {
		Win = 0,
		Fail = 1
	}
	
	[System.Serializable]
    class Award{
        public AwardType type;
		public float pointsCount;
        public float awardCount;
		public float hardcorMod = 1;
		public float infernoMod = 1;
		public float defeatMod = 0.5f;
		public float hardcoreDefeatMod = 0.5f;
		public float infernoDefeatMod = 0.5f;
        public bool considerInOverallAward = true;
    }

	private static Awards _instance;
	/// <summary>
	/// Fixed souls for the first, second and third star; GetAwardSouls uses these instead of the
	/// points ratio for Stars awards.
	/// </summary>
	public int soulsFor1Stars = 100;
	public int soulsFor2Stars = 250;
	public int soulsFor3Stars = 500;

	/// <summary>
	/// Minimum health for each star, counted separately by getStarsByHealth.
	/// </summary>
	public int healthFor1Stars = 1;
	public int healthFor2Stars = 10;
	public int healthFor3Stars = 20;

	[SerializeField] private Award[] awards;
	
	private const string objectPath = "Awards";
	
	public static Awards instance
	{
		get
		{
			// The singleton comes from the "Awards" prefab in Resources; if that prefab or its
			// Awards component is missing, this returns null and tries again on the next read.
			if (_instance == null) {
				var awards = Instantiate(Resources.Load(objectPath)) as GameObject;
				
				if (awards != null) {
					_instance = awards.GetComponent<Awards>();
				}
			}
			return _instance;
		}
	}
	
	string currentDialogPath = string.Empty;
    Dictionary<string, int[]> currentAwards;		//{getClas(), typeIndex, count, soulsCount}
	int starsCount;
    int currentSoulsBonus;
	GameObject dialogGO;

    /// <summary>
    /// Returns a map from award name to [points, souls] and adds up the souls of awards marked
    /// considerInOverallAward. Stars gives one entry per star earned, keyed "Stars0", "Stars1" and
    /// so on. Example: health 12 with the default thresholds and prevStars 1 gives 2 stars and
    /// newStars [0,2], so "Stars0" is [1,0] and "Stars1" is [2,250]. With no stars there is a
    /// single "Stars" entry of [0,0]. Each type may appear only once in awards, because
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, int[]> getOverallAward(AwardMode currentMode, GameModeSettings modeSettings, int? prevStars, out int souls)
	{
		souls = 0;
        var pointsAwards = new Dictionary<string, int[]>();

        var awardTypes = getCurrentAwardTypes(currentMode, modeSettings);
		foreach(var award in awards)
		{
			if (System.Array.Exists (awardTypes, obj => award.type == obj))
			{
				if (award.type == AwardType.Stars)
				{
					int[] stars_new_count = newStars(getStarsByHealth(GameSettings.instance.health), prevStars.GetValueOrDefault());
					if (stars_new_count.Length == 0) {
						int[] points = new int[2];
						pointsAwards.Add(award.type.ToString(), points);
					}
					else {
						for (int i = 0; i < stars_new_count.Length; i++) {
							int[] points = new int[2];
							points[0] = i + 1;
							points[1] = GetAwardSouls(award, stars_new_count[i], currentMode, modeSettings);
							pointsAwards.Add(award.type.ToString() + i.ToString(), points);
							if (award.considerInOverallAward)
								souls += points[1];
							}
					}
				}
				else
				{
					int[] points = new int[2];
					points[0] = getAwardPoints(award.type);
					points[1] = GetAwardSouls(award, points[0], currentMode, modeSettings);
					pointsAwards.Add(award.type.ToString(), points);
					if (award.considerInOverallAward)
						souls += points[1];
				}
                
			}
		}

		int prevStarsValue = prevStars.HasValue ? prevStars.Value : 0;
        // Integer halving once any star was earned before; for example, a bonus of 101 becomes 50.
        currentSoulsBonus = prevStarsValue > 0 ? modeSettings.soulsBonus / 2 : modeSettings.soulsBonus;
		if (currentMode == AwardMode.Win)
            souls += currentSoulsBonus;
		
		return pointsAwards;
	}
	
    public void openDialog(Dictionary<string, int[]> awards, AwardMode currentMode, GameModeSettings modeSettings, int overallStarsCount)
	{
		var delay = 3f;
		// Only "Softcore" and "Hardcore" pick a path; any other mode type keeps the path from the
		// previous call.
		if (currentMode == AwardMode.Win && modeSettings.modeType == "Softcore") {
			currentDialogPath = VictorySoftcorePath;
		}
		if (currentMode == AwardMode.Win && modeSettings.modeType == "Hardcore") {
			currentDialogPath = VictoryHardcorePath;
		}
				
		if (currentMode == AwardMode.Fail && modeSettings.modeType == "Softcore") {
			currentDialogPath = DefeatSoftcorePath;
		}
		if (currentMode == AwardMode.Fail && modeSettings.modeType == "Hardcore") {
			currentDialogPath = DefeatHardcorePath;
		}
		
		if (currentMode == AwardMode.Fail) {
			delay = 0;
		}
		
		currentAwards = awards;

		starsCount = overallStarsCount;
        GUI_InGame.hideGui(true, false, true);

		if (GUI_Info.instance != null)
			GUI_Info.instance.ChangeButtonEnabled(false);

		var zoomMain = Camera.main.GetComponent<Zoom>();
		zoomMain.scrollIsEnable = false;
		zoomMain.zoomIsEnable = false;

		// showWindow is passed by name as a string, so renaming that method also needs this string
		// changed.
		TheGame.instance.itweenWait(this.gameObject, delay, "showWindow");
    }
	
	private void showWindow()
	{       
		dialogGO = Instantiate(Resources.Load(currentDialogPath)) as GameObject;
		// The dialog stays hidden until its materials finish loading.
		dialogGO.SetActive(false);
		
		MaterialLoader matLoader = dialogGO.GetComponent<MaterialLoader>();
		if (matLoader != null) {
			// Removing the handler first keeps it attached just once, even when the load is
			// repeated.
			matLoader.onLoad -= asyncOpen;
			matLoader.onLoad += asyncOpen;
			matLoader.load();
		}
	}
	
	private void asyncOpen()
	{
		dialogGO.SetActive(true);
		WindowWithCounter window = dialogGO.bindObject<WindowWithCounter>();
        window.startCounterAnimation(currentAwards, currentSoulsBonus);

		window.PostLeaders(starsCount);
	}

    /// <summary>
    /// Each threshold that health reaches adds one star. Example with 1/10/20: health 15 gives 2,
    /// and health 0 gives 0.
    /// </summary>
    public int getStarsByHealth(int healthCount)
    {
		int starsCount = 0;
		if (healthCount >= healthFor1Stars)
			starsCount += 1;
		if (healthCount >= healthFor2Stars)
			starsCount += 1;
		if (healthCount >= healthFor3Stars)
			starsCount += 1;	
			
		return starsCount;
    }

    /// <summary>
    /// Slot i holds star number i+1 when that star is new (above previousStars), otherwise 0.
    /// Example: current 3 and previous 1 gives [0,2,3]. When previous is at least current, every
    /// slot is 0, and zero current stars gives an empty array.
    /// </summary>
    private int[] newStars(int currentStars, int previousStars)
    {
        if (currentStars == 0)
        {
            return new int[0];
        }
        int[] stars = new int[currentStars];
        for (int i = 0; i < currentStars; i++)
        {
            int dex = i + 1;
            if (dex > previousStars && dex <= currentStars)
                stars[dex - 1] = dex;
            else
                stars[dex - 1] = 0;
        }
        return stars;
    }

    /// <summary>
    /// Win and Fail share the same lists: Softcore rewards Stars and Hardcore rewards Achievements.
    /// Any other mode type gets no awards at all.
    /// </summary>
    private AwardType[] getCurrentAwardTypes(AwardMode currentMode, GameModeSettings modeSetting)
    {
        var defaultAward = new AwardType[] { };

        if (currentMode == AwardMode.Win && modeSetting.modeType == "Softcore")
        {
            return new AwardType[] {AwardType.Kills, AwardType.Gold, AwardType.Health, AwardType.Stars};
        }

        if (currentMode == AwardMode.Win && modeSetting.modeType == "Hardcore") {
            return new AwardType[] {AwardType.Kills, AwardType.Gold, AwardType.Health, AwardType.Achievements};
        }

        if (currentMode == AwardMode.Fail && modeSetting.modeType == "Softcore")
        {
            return new AwardType[] {AwardType.Kills, AwardType.Gold, AwardType.Health, AwardType.Stars};
        }

        if (currentMode == AwardMode.Fail && modeSetting.modeType == "Hardcore") {
            return new AwardType[] {AwardType.Kills, AwardType.Gold, AwardType.Health, AwardType.Achievements};
        }
		
		return defaultAward;
    }

	/// <summary>
	/// Stars has no case here and returns 0; getOverallAward counts stars on its own path.
	/// </summary>
	private int getAwardPoints(AwardType _awardType)
	{
		var points = 0;
		switch (_awardType) {
		case AwardType.Kills :
			points = WavesManager.instance.enemiesDie;
			break;
		case AwardType.Gold :
			points = GameSettings.instance.money;
			break;
		case AwardType.Health :
			points = GameSettings.instance.health;
			break;
		case AwardType.Achievements:
			// Element 0 holds the achievement points and element 1 the souls that GetAwardSouls
			// reads.
			points =  GameSettings.instance.achievementsSoulsOnThisLevel[0];
			break;
		}
		return points;
	}

    /// <summary>
    /// Scales points by awardCount/pointsCount and applies the defeat and hardcore multipliers.
    /// Achievements and Stars then overwrite that result with fixed values. Example: 40 points,
    /// awardCount 10, pointsCount 20 gives 20, and a Softcore defeat with defeatMod 0.5 gives 10. A
    /// Hardcore defeat applies both hardcoreDefeatMod and hardcorMod.
    /// </summary>
    private int GetAwardSouls(Award currentAward, int points, AwardMode currentMode, GameModeSettings modeSettings)
	{
        float souls = 0;

		souls = points * currentAward.awardCount / currentAward.pointsCount;
	
		if (currentMode == AwardMode.Fail) {
			switch(modeSettings.modeType) {
                case "Softcore":
                    souls *= currentAward.defeatMod;
                    break;
                case "Hardcore":
                    souls *= currentAward.hardcoreDefeatMod;
                    break;
                default:
                    break;
			}
        }

		if (modeSettings.modeType == "Hardcore")
			souls *= currentAward.hardcorMod;
		
		if (currentAward.type == AwardType.Achievements){
			souls = GameSettings.instance.achievementsSoulsOnThisLevel[1];
		}
		
		if (currentAward.type == AwardType.Stars)
		{
			switch(points) {
			case 1:
				souls = soulsFor1Stars;
				break;
			case 2:
				souls = soulsFor2Stars;
				break;
			case 3:
				souls = soulsFor3Stars;
				break;
			default:
				souls = 0;
				break;
			}
		}
		
		// The cast truncates toward zero, so 12.9 souls pays 12.
		return (int)souls;
	}
	
}
