/*
 * Scene-wide singleton that schedules and shows gameplay tips. On Start and on each wave-start
 * event, it picks the configured tips for the loaded scene and wave. For each tip it starts a
 * coroutine that waits the tip's delay, then opens the dialog directly or adds a clickable icon.
 * Icons are kept newest first, tweened into place, and the oldest active ones are closed beyond a
 * limit. Opening a dialog records the tip name in statistics and may complete an achievement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class Tips : MonoBehaviour
{
	private const string tipsPath = "Tips/Tips";
    [SerializeField]
    public float newEnemyTipDelay = 1f;

    public Tip[] tips;
	public GameObject tipIconObject;

    public int maxTipIconCount = 3;
	
	private List<GUI_TipIcon> tipIconsList = new List<GUI_TipIcon>();
    public bool openAllTips;

    private Tip[] tipsOnThisLevel;
	
	public Action<string> onTipOpen;

    public GameObject tipsDialogGO;
    private GUI_TipsParser tipsDialog_;
    /// <summary>
    /// Instantiates the dialog prefab on first access and caches the component. Logs and returns
    /// null while tipsDialogGO is unset.
    /// </summary>
    public GUI_TipsParser tipsDialog
    {
        get
        {
            if (tipsDialog_ == null)
            {
                if (tipsDialogGO == null)
                {
                    Debug.Log("Tips dialog game object not set!");
                    return null;
                }
                tipsDialog_ = (Instantiate(tipsDialogGO) as GameObject).GetComponent<GUI_TipsParser>();
            }
            return tipsDialog_;
        }
    }
	
	private static Tips instance_;
	/// <summary>
	/// Looks first for a scene object named "Tips", then instantiates the prefab at tipsPath from
	/// Resources. The result is cached, so the lookup runs again only while it still yields null.
	/// </summary>
	public static Tips instance
	{
		get
		{
			if(instance_ == null)
			{
                GameObject tipsGO = GameObject.Find("Tips");
                if (tipsGO == null)
                {
                    tipsGO = Resources.Load(tipsPath) as GameObject;
                    if (tipsGO == null)
                    {
                        Debug.Log("Tips not set!");
                        return null;
                    }
                    GameObject go = Instantiate(tipsGO) as GameObject;
                    instance_ = go.GetComponent<Tips>();
                }
                else
                {
                    instance_ = tipsGO.GetComponent<Tips>();
                }
			}
			return instance_;
		}
	}

    void Start()
    {
        if (WavesManager.instance != null)
        {
            WavesManager.instance.onWaveStartedEvent += newWave;
        }
        // Called with null at startup, which selects wave-0 tips; wave events select currentWave +
        // 1.
        newWave(null);
    }

    private void newWave(Wave waveObj)
    {
        // With currentWave 2, a wave event picks tips whose wave is 3 and whose sceneName equals
        // the loaded level's name.
        Tip[] tips_ = Array.FindAll(tips, x => (x.wave == (waveObj == null ? 0 : WavesManager.instance.currentWave + 1) && x.sceneName == Application.loadedLevelName));
        List<Tip> shownImmediatelyTips = new List<Tip>();

        foreach (Tip t in tips_)
        {
            // Tip is a class, so this refers to the same object as the entry in tips; setting
            // tipType changes the configured entry itself.
            Tip tip = t;
            tip.tipType = Tip.TipType.Tip;

            if (tip.shownImmediately)
            {
                // Immediate tips with an equal delay are chained rather than each started. The
                // first gets a coroutine, and each later one is linked as nextTip of the current
                // tail, then becomes the new tail. For A, B, C with delay 2: A starts, A.nextTip =
                // B, B.nextTip = C.
                int foundIndex = shownImmediatelyTips.FindIndex(obj => (obj.timeDelay == tip.timeDelay));
                if (foundIndex != -1)
                {
                    shownImmediatelyTips[foundIndex].nextTip = tip;
                    shownImmediatelyTips[foundIndex] = tip;
                    continue;
                }
                else
                {
                    shownImmediatelyTips.Add(tip);
                }
            }

            StartCoroutine(showNewTip(tip));
        }
    }

    /// <summary>
    /// A showOnce tip is skipped if its name is already in the statistics Tips list; the check
    /// happens after the delay.
    /// </summary>
    private IEnumerator showNewTip(Tip newTip)
    {
        yield return new WaitForSeconds(newTip.timeDelay);

        if (newTip.showOnce)
        {
            if (!StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, newTip.tipName))
            {
                createNewTip(newTip);
            }
        }
        else
        {
            createNewTip(newTip);
        }
    }

    public void newEnemy(EnemyBase enemy)
    {
        Tip newEnemyTip = new Tip();
        newEnemyTip.tipName = enemy.name;
        newEnemyTip.timeDelay = newEnemyTipDelay;
        newEnemyTip.imgPref = enemy.portraitPref;
        newEnemyTip.shownImmediately = false;
        newEnemyTip.showOnce = false;
        newEnemyTip.tipType = Tip.TipType.EnemyTip;

        // Enemy tips are neither immediate nor showOnce, so after newEnemyTipDelay they always go
        // the icon path of createNewTip.
        StartCoroutine("showNewTip", newEnemyTip);
    }

	public void createNewTip(Tip tip)
	{
		if(tip.shownImmediately)
		{
			openTipDialog(tip);
		}
		else
		{
			if(tipIconObject != null)
			{
			    var icon = (Instantiate(tipIconObject) as GameObject).GetComponent<GUI_TipIcon>();
				
				// Icons go under GUI_Tips when that object exists, otherwise under GUI_InGame; one
				// of the two must be in the scene.
				if(GameObject.Find ("GUI_Tips") != null)
				{
					icon.transform.parent = GameObject.Find ("GUI_Tips").transform;
				}
				else
				{
					icon.transform.parent = GameObject.Find ("GUI_InGame").transform;	
				}				
				
				icon.tip = tip;
				icon.onClick += openTipDialog;
                icon.onDestroy += closeTipIcon;
				// Inserting at index 0 keeps the newest icon first, at the base position, with
				// older icons offset by verticalIndent per index.
				tipIconsList.Insert(0, icon);
				
				tipIconsReposition(new Vector3(0, 0, icon.verticalIndent));
			}

            // Only icons that are not Closed count. The ones at the end of the list, the oldest,
            // are closed until at most maxTipIconCount remain; with a limit of 3 and 4 active, the
            // last one is closed.
            var activeIcons = tipIconsList.FindAll(x => x.state != GUI_TipIcon.IconState.Closed).ToArray();
            while (activeIcons.Length > maxTipIconCount)
            {
                activeIcons[activeIcons.Length - 1].close();
                Array.Resize(ref activeIcons, activeIcons.Length - 1);
            }
		}			
	}
	
	void openTipDialog(Tip tip)
	{
        if (tipsDialog != null)
        {
            tipsDialog.reset();

            switch (tip.tipType)
            {
                case Tip.TipType.EnemyTip:
                    tipsDialog.setString(string.Format("[Tips/NewEnemy]: [{0}/Name]", tip.tipName),
                    string.Format("[{0}/Description]", tip.tipName), string.Format("[{0}/TipStat]", tip.tipName));
                    break;
                default:
                    tipsDialog.setString(string.Format("[{0}/Title]", tip.tipName),
                                         string.Format("[{0}/Description]", tip.tipName));
                    break;
            }

            var guiTip = tipsDialog.GetComponent<GUI_Tips>();
            // A tip still open in the dialog is linked as the new tip's nextTip before the new tip
            // becomes current.
            if (guiTip.currentTip != null && !guiTip.currentTip.isClosed)
            {
                tip.nextTip = guiTip.currentTip;
            }
            guiTip.setCurrentTip(tip);

            // Old avatar children are destroyed from the last index down. A prefab is loaded from
            // Resources by imgPref and placed one unit below AvatarBrd, and an animation named
            // after the tip is played.
            if (tip.imgPref != string.Empty)
            {
                var avatarTransform = tipsDialog.transform.FindChild("AvatarBrd");

                for (int i = avatarTransform.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(avatarTransform.transform.GetChild(i).gameObject);
                }

                PackedSprite avatarSprite = (Instantiate(Resources.Load(tip.imgPref)) as GameObject).GetComponent<PackedSprite>();
                avatarSprite.transform.position = new Vector3(avatarTransform.position.x, avatarTransform.position.y - 1, avatarTransform.position.z);
                avatarSprite.transform.parent = avatarTransform;
                avatarSprite.PlayAnim(tip.tipName);
            }
            stat_OpenTipDialog(tip.tipName);

            if (onTipOpen != null)
            {
                onTipOpen(tip.tipName);
            }

            return;
        }
	}
	
	/// <summary>
	/// Subscribed to each icon's onDestroy; removes the icon and moves the remaining ones into
	/// their new slots.
	/// </summary>
	public void closeTipIcon(GUI_TipIcon icon)
	{
		tipIconsList.Remove(icon);
		tipIconsReposition(new Vector3(0, 0, icon.verticalIndent));
	}
	
	/// <summary>
	/// Each icon tweens, ignoring time scale, to its ScreenPlacement position plus indentVector
	/// times its index. An icon without ScreenPlacement reuses the previous icon's position, or
	/// zero for the first.
	/// </summary>
	private void tipIconsReposition(Vector3 indentVector)
	{
		Vector3 pos = Vector3.zero;
		ScreenPlacement sp = null;
        for (int i = 0; i < tipIconsList.Count; i++)
        {
            sp = tipIconsList[i].gameObject.GetComponent<ScreenPlacement>();
            if (sp)
            {
                pos = sp.getPosition();
                pos += indentVector * i;
            }
            
            iTween.MoveTo(tipIconsList[i].gameObject, iTween.Hash("position", pos, "time", tipIconsList[i].scaleTime, "ignoretimescale", true));
		}
	}

    public void Create()
    {
        
    }

    [Serializable]
    public class Tip
    {
        public enum TipType
        {
            EnemyTip,
            Tip,
            Skilltree
        }

        public string sceneName;
        public int wave;
        public float timeDelay;
        public bool shownImmediately;
        public GUI_Tips tipDialog;

        // Run-time only: a serialized field of this class is never null (the serializer makes an
        // instance), so every tip would go on to empty ones.
        [NonSerialized]
        public Tip nextTip;
        [HideInInspector]
        public bool isClosed;

        public string tipName = string.Empty;
        public string imgPref = string.Empty;
        public bool showOnce = true;
        public bool showInLibrary = true;
        public TipType tipType = TipType.Tip;
    }

    /// <summary>
    /// Adds the name to the statistics Tips list, then completes "OpenAllTips" once every
    /// configured tip's name is in that list. Virtual, so subclasses may replace this bookkeeping.
    /// </summary>
    protected virtual void stat_OpenTipDialog(string tipName)
    {
        //Achievements
        StatisticsController.instance.addToList(StatisticsController.Lists.Tips, tipName);
        bool isAchieveOpenTipsComplete = true;
        foreach (Tip tipObj in instance.tips)
        {
            if (!StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, tipObj.tipName))
            {
                isAchieveOpenTipsComplete = false;
                break;
            }
        }
        if (isAchieveOpenTipsComplete)
        {
            Achievements.instance.completeAchieve("OpenAllTips");
        }
    }
}
