using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_MainMapController : MonoBehaviour
{


    #region Sprites
    private const float switchModTime = 2f;
    private const float initiateVignetting = 7f;
    private const float mapVignetting = 0f;
    private const float initiateBlur = 0f;
    private const float mapBlur = 0f;
    private const float initialSaturation = 0.25f;
    private const float mapSaturation = 1f;
    private const float socialButtonsOffset = 50f;
    private const int InRowGameCount = 5;
    private const string library = "ObjectLibrary";
    #endregion
    #region MapIcons
    public int starsForUnlockLevel = 5;
    public GameObject showIconEffect;
    public GameObject showHardcoreIconEffect;
    public GameObject[] showStarEffect;
    public float iconScaleMod = 0.5f;
    private const float sizeStartMod = 0.8f;
    public float showIconTime = 0.5f;
    public float showIconUnlockTime = 0.5f;
    public float showIconDelay = 1f;
    public float showStarTime = 0.7f;


    public Material iconMaterial;
    public Material hellMaterial;
    public bool isPhotoUpdated;

    #endregion

    private static GUI_MainMapController instance_;
    public static GUI_MainMapController instance
    {
        get
        {
            if (!instance_)
            {
                GameObject MapObjs = GameObject.Find("MapObjs");
                if (MapObjs != null)
                {
                    instance_ = MapObjs.GetComponent<GUI_MainMapController>();
                }
            }
            return instance_;
        }
    }
    private bool guiPresentation = false;
    private bool guiPresentationIsEnd = true;
    private bool upgradeIsShowed = true;
    private bool libIsShowed = true;
    private bool statIsShowed = true;
    private bool leadersIsShowed = true;
    private bool shopButtonFirstOpen = false;
    private bool failMessageShowed = false;
    private bool DiscountMessageShowed = false;
    private float twitterOffset_X = -100f;
    private float fbOffset_X = -100f;

    private bool NeedShowDiscount = false;
    private bool? showShopButton_;
    private bool showShopButton
    {
        get
        {
            if (!showShopButton_.HasValue)
            {
                bool Purchasable = TheGame.instance.GetAllUnbuyingRegions().Length > 0;
                showShopButton_ = (TheGame.buildConfiguration.gameType == "shareware")
                                  && (StatisticsController.instance.levelStars("Level_1_4") is int 
                                      &&  (int)StatisticsController.instance.levelStars("Level_1_4") > 0)
                                  && Purchasable;

            }
            return showShopButton_.Value;
        }
    }

    public bool isMainScreen;
    public bool isMapScreen;

    private Transform gui;
    private Transform guiMainScene;
    private Transform missions;
    private GameObject playButton;
    private GameObject creditsButton;
    private GameObject socialButtons_;
    private GameObject socialButtons { get {
            if (socialButtons_ == null)
            {
                socialButtons_ = guiMainScene.transform.FindChild("Social").gameObject;
            }
            return socialButtons_;
        } }
    private GameObject facebookButton_;
    private GameObject facebookButton {
        get {
            if (facebookButton_ == null)
            {
                facebookButton_ = socialButtons.transform.FindChild("SocialFB").gameObject;
            }
            return facebookButton_;
        }
    }
    private GameObject twitterButton_;
    private GameObject twitterButton
    {
        get
        {
            if (twitterButton_ == null)
            {
                twitterButton_ = socialButtons.transform.FindChild("SocialTwitter").gameObject;
            }
            return twitterButton_;
        }
    }
    private GameObject likeButton_;
    private GameObject likeButton
    {
        get
        {
            if (likeButton_ == null)
            {
                likeButton_ = socialButtons.transform.FindChild("SocialLike").gameObject;
            }
            return likeButton_;
        }
    }

    private MapPlatformFix mapFix_;
    private MapPlatformFix mapFix
    {
        get
        {
            if (mapFix_ == null)
            {
                mapFix_ = FindObjectOfType<MapPlatformFix>();
            }
            return mapFix_;
        }
    }

    private Dictionary<string, Vector3> initialGUIPosition = new Dictionary<string, Vector3>();


    private Camera cam;
    private Zoom zoom;
    private Vignetting camVignetting;
    private ColorCorrectionCurves camSaturation;

    private GameObject logo;
    private PackedSprite logoSprite;
    private PackedSprite volcanoInside_;
    private PackedSprite volcanoInside
    {
        get
        {
            if (volcanoInside_ == null)
            {
                volcanoInside_ = transform.FindChild("VolcanoInside").GetComponent<PackedSprite>();
            }
            return volcanoInside_;
        }
    }

    private GameObject prevOpenObj = null;


    void Start()
    {
        gui = transform.FindChild("GUI");
        guiMainScene = transform.FindChild("GUI_MainScene");
        missions = transform.FindChild("MissionSelect");
        playButton = guiMainScene.transform.FindChild("PlayButton").gameObject;
        creditsButton = guiMainScene.transform.FindChild("Credits").gameObject;

        cam = Camera.main;
        zoom = cam.GetComponent<Zoom>();
        camVignetting = cam.GetComponent<Vignetting>();
        camSaturation = cam.GetComponent<ColorCorrectionCurves>();

        guiMainScene.transform.FindChild("Credits").GetComponent<GUI_NinePath_Button>().onClick += GUI_MainScene.instance.Credits;

        logo = transform.FindChild("Logo").gameObject;
        logoSprite = logo.GetComponent<PackedSprite>();

        DateTime LastLaunch = StatisticsController.instance.getLastLaunchDay();
        if (LastLaunch.Year != DateTime.Now.Year || LastLaunch.Month != DateTime.Now.Month || LastLaunch.Day != DateTime.Now.Day)
        {
            OnlineStat_DAU();
            StatisticsController.instance.setLastLaunchDay();
        }

        saveGUIPosition();
        HideMapGUI(0);
        HideButtonsAndPanel();

        saveSocialButtonsPosition();

        if (VALRORIOSocial.isLogin())
        {
            onFBLogin();
        }
        AudioSource au = GameObject.Find("Music").GetComponent<AudioSource>();
        if (!au.isPlaying)
        {
            au.Play();
        }

        if (TheGame.lastMissionStarsCount > -1 && StatisticsController.instance.getCounterValue(StatisticsController.Counters.MenuTraining) > 0)
        {
            if (TheGame.lastMissionStarsCount < 2)
            {

                int failsCount = StatisticsController.instance.getCounterValue(StatisticsController.Counters.FailsCount);
                int discountWindow = StatisticsController.instance.getCounterValue(StatisticsController.Counters.DiscountWindowShowed);

                if (!((failsCount == 2 && discountWindow == 0) || (failsCount == 5 && discountWindow == 1)))
                {
                    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.FailsCount, 1);
                }
            }
            else
            {
                StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GameCount, 1);
            }
            TheGame.lastMissionStarsCount = -1;
        }

        GUI_MainScene.instance.missionDialog.onOpen += onMissionDialogOpen;
        GUI_MainScene.instance.missionDialog.onClose += onMissionDialogClose;

    }

    void OnDestroy()
    {
        logo = null;
        logoSprite = null;
        iconMaterial = null;
        hellMaterial = null;
        volcanoInside_ = null;
        instance_ = null;
        prevOpenObj = null;
    }

    public void OpenDialog(GameObject prevOpenObj_ = null)
    {
        prevOpenObj = prevOpenObj_;

        MaterialLoader mLoader = this.GetComponent<MaterialLoader>();

        if (mLoader != null)
        {
            mLoader.onLoad -= this.AsynthOpen;
            mLoader.onLoad += this.AsynthOpen;
            mLoader.load();
        }
    }

    private void AsynthOpen()
    {

        GUI_MainScene.instance.ChangeDialog();
        gameObject.SetActive(true);

        if (mapFix != null)
        {
            mapFix.FixSprites();
        }

        if (firstOpenScene)
        {
            LoadObject();
            firstOpenScene = false;
        }
        if (prevOpenObj == GUI_MainScene.instance.mapShopObjs)
        {
            BackButton.instance.isEnable = false;
            mapIsChanged = false;
            StartCoroutine(showMapChanges());
            changeRegionsFOWVisible(null, switchModTime, true);
            showShopButton_ = null;
            if (!showShopButton)
            {
                HideShopButton(1.5f);
            }
        }
    }

    public void LoadObject()
    {
        if (TheGame.firstLaunch)
        {
            ActivateMainScreen();
            TheGame.firstLaunch = false;
        }
        else
        {
            ActivateMapScreen();
        }
        Camera.main.GetComponent<Zoom>().onZoom += zoomChange;
        zoomChange(0f, Camera.main.orthographicSize);
    }

    public void CloseDialog()
    {
        MaterialLoader mLoader = this.GetComponent<MaterialLoader>();
        mLoader.unload();
        gameObject.SetActive(false);
    }

    #region GUI

    public void HideMapGUI(float duration = 0.5f)
    {
        iTween.MoveTo(gui.FindChild("ButtonLibrary").gameObject, initialGUIPosition["ButtonLibrary"] + new Vector3(0f, 0f, -150f), duration);
        iTween.MoveTo(gui.FindChild("ButtonProgress").gameObject, initialGUIPosition["ButtonProgress"] + new Vector3(0f, 0f, -150f), duration);
        iTween.MoveTo(gui.FindChild("ButtonUpgrade").gameObject, initialGUIPosition["ButtonUpgrade"] + new Vector3(0f, 0f, -150f), duration);
        iTween.MoveTo(gui.FindChild("ButtonLeaders").gameObject, initialGUIPosition["ButtonLeaders"] + new Vector3(0f, 0f, -150f), duration);
        iTween.MoveTo(gui.FindChild("Panel").gameObject, initialGUIPosition["Panel"] + new Vector3(0f, 0f, 100f), duration);
        iTween.MoveTo(gui.FindChild("ButtonPrev").gameObject, initialGUIPosition["ButtonPrev"] + new Vector3(-70f, 0f, 0f), duration);
        iTween.MoveTo(gui.FindChild("ButtonOpt").gameObject, initialGUIPosition["ButtonOpt"] + new Vector3(0f, 0f, -60f), duration);

        HideShopButton(duration);
        changeRegionsFOWButtonEnable(false);
    }

    public void ShowMapGUI(float duration = 0.5f, Action action = null)
    {
        Window_DiscountDialog discountDialog = null;
        if (NeedShowDiscount && !DiscountMessageShowed && TheGame.store.storeIsAvailable())
        {
            InternetChecker IC = new InternetChecker(TheGame.httpClient);
            IC.CheckConnection((answer) => {
                HomeThreadHelper.execute((obj) => {
                    if (answer)
                    {
                        discountDialog = Window_DiscountDialog.Create();
                        discountDialog.Show();
                        discountDialog.onClosed += delegate ()
                        {
                            ShowMapGUI(duration, action);
                        };
                    }
                    else
                    {
                        ShowMapGUI(duration, action);
                    }
                });
            });
            DiscountMessageShowed = true;
            return;
        }
        else
            switch (StatisticsController.instance.getCounterValue(StatisticsController.Counters.FailsCount))
            {
                case 0:
                    break;

                case 1:
                    if (!failMessageShowed)
                    {
                        GUI_UpgradeButton upgradeBtn = gui.FindChild("ButtonUpgrade").GetComponent<GUI_UpgradeButton>();
                        upgradeBtn.showFailMessage();
                        failMessageShowed = true;
                    }
                    break;
                case 2:
                    if ((StatisticsController.instance.getCounterValue(StatisticsController.Counters.DiscountWindowShowed) == 0) && !DiscountMessageShowed && TheGame.store.storeIsAvailable())
                    {
                        InternetChecker IC = new InternetChecker(TheGame.httpClient);
                        IC.CheckConnection((answer) => {
                            HomeThreadHelper.execute((obj) => {
                                if (answer)
                                {
                                    discountDialog = Window_DiscountDialog.Create();
                                    discountDialog.Show();
                                    discountDialog.onClosed += delegate ()
                                    {
                                        ShowMapGUI(duration, action);
                                    };
                                    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.DiscountWindowShowed, 1);
                                }
                                else
                                {
                                    ShowMapGUI(duration, action);
                                }
                            });
                        });
                        DiscountMessageShowed = true;
                        return;
                    }
                    break;
                case 5:

                    if ((StatisticsController.instance.getCounterValue(StatisticsController.Counters.DiscountWindowShowed) == 1) && (StatisticsController.instance.getCounterValue(StatisticsController.Counters.DiscountBuy) == 0) && !DiscountMessageShowed && TheGame.store.storeIsAvailable())
                    {
                        InternetChecker IC = new InternetChecker(TheGame.httpClient);
                        IC.CheckConnection((answer) => {
                            HomeThreadHelper.execute((obj) => {
                                if (answer)
                                {
                                    discountDialog = Window_DiscountDialog.Create();
                                    discountDialog.Show();
                                    discountDialog.onClosed += delegate ()
                                    {
                                        ShowMapGUI(duration, action);
                                    };
                                    StatisticsController.instance.addOtherCounter(StatisticsController.Counters.DiscountWindowShowed, 1);
                                }
                                else
                                {
                                    ShowMapGUI(duration, action);
                                }
                            });
                        });
                        DiscountMessageShowed = true;
                        return;
                    }
                    break;
            }

        if (!GUI_MainScene.instance.missionDialog.isShowed && screenType == ScreenType.MapScreen)
        {
            iTween.MoveTo(gui.FindChild("ButtonLibrary").gameObject, initialGUIPosition["ButtonLibrary"], duration);
            iTween.MoveTo(gui.FindChild("ButtonProgress").gameObject, initialGUIPosition["ButtonProgress"], duration);
            iTween.MoveTo(gui.FindChild("ButtonUpgrade").gameObject, initialGUIPosition["ButtonUpgrade"], duration);
            iTween.MoveTo(gui.FindChild("ButtonLeaders").gameObject, initialGUIPosition["ButtonLeaders"], duration);
            iTween.MoveTo(gui.FindChild("Panel").gameObject, initialGUIPosition["Panel"], duration);
            iTween.MoveTo(gui.FindChild("ButtonPrev").gameObject, initialGUIPosition["ButtonPrev"], duration);
            iTween.MoveTo(gui.FindChild("ButtonOpt").gameObject, initialGUIPosition["ButtonOpt"], duration);
            ShowShopButton(duration);
        }
        if (upgradeIsShowed)
        {
            changeRegionsFOWButtonEnable(true);
        }

        showUpgradeMessage();

        if (action != null)
        {
            StartCoroutine(onCompleteShowMap(duration, action));
        }
    }


    private void HideShopButton(float duration)
    {
        iTween.MoveTo(gui.FindChild("ButtonShop").gameObject, initialGUIPosition["ButtonShop"] + new Vector3(0f, 0f, -150f), duration);
    }
    private void ShowShopButton(float duration)
    {
        if (showShopButton)
        {
            if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.ShowShopButton) == 0)
            {
                shopButtonFirstOpen = true;
            }
            iTween.MoveTo(gui.FindChild("ButtonShop").gameObject, iTween.Hash("position", initialGUIPosition["ButtonShop"],
                                                                               "time", duration,
                                                                               "oncompletetarget", gameObject,
                                                                               "oncomplete", "ShopButtonShowed"));
        }
    }

    private void ShopButtonShowed()
    {
        if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.ShowShopButton) == 0)
        {
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.ShowShopButton, 1);
            changeRegionsFOWVisible(null, switchModTime, true);
            if (!failMessageShowed)
            {
                PopupList.instance.showPopup("Training_11");
            }
        }
    }
    private void showUpgradeMessage()
    {
        if (!guiPresentationIsEnd || shopButtonFirstOpen || failMessageShowed)
        {
            return;
        }
        GUI_UpgradeButton upgradeBtn = gui.FindChild("ButtonUpgrade").GetComponent<GUI_UpgradeButton>();
        if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.GameCount) >= InRowGameCount &&
            StatisticsController.instance.getCounterValue(StatisticsController.Counters.UpgradeMessageShowed) < 3)
        {
            upgradeBtn.showUpgradeMessage();
            StatisticsController.instance.clearOtherCounter(StatisticsController.Counters.GameCount);
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.UpgradeMessageShowed, 1);
        }
    }

    private IEnumerator onCompleteShowMap(float delay, Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    private void SetInputEnable(bool inpEnable)
    {
        UIButton[] buttonsControls = missions.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in buttonsControls)
        {
            btn.controlIsEnabled = inpEnable;
        }
        (FindObjectOfType(typeof(InputController)) as InputController).enabled = inpEnable;
    }
    private void saveSocialButtonsPosition()
	{
        twitterOffset_X = twitterButton.GetComponent<ScreenPlacement>().offsetPosition.x;
        fbOffset_X = likeButton.GetComponent<ScreenPlacement>().offsetPosition.x;
    }

    private void saveGUIPosition()
    {
        Transform currButton = null;
        for (int i = 0; i < gui.childCount; i++)
        {
            currButton = gui.GetChild(i);
            if(currButton.name == "MissionSelect")
            {
                continue;
            }
            initialGUIPosition.Add(currButton.name, currButton.transform.position);
        }
        for (int i = 0; i < guiMainScene.childCount; i++)
        {
            currButton = guiMainScene.GetChild(i);
            initialGUIPosition.Add(currButton.name, currButton.transform.position);
        }
    }

    private IEnumerator showMapChanges()
    {
        GUI_MapIcon.FadeAllIcons(1f, 0.5f);
        yield return new WaitForSeconds(2.2f);
        ChangeSocialGUIPosition(true, true);
                                                                

        if (!mapIsChanged)
        {
            mapIsChanged = true;
            GUI_MapIcon mapIcon;
            int? starCount = null;
            int? starCountAll = null;
            bool prevMapIsOpen = true;
            int prevMapStarCount = 1;
            float iconOpenTime = 0;
            foreach (GameObjectsLibrary.LevelMeta level in TheGame.instance.objectsLibrary.levels)
            {
  
                mapIcon = getMapIcon(level.levelName);
                if (mapIcon != null)
                {
                    starCount = StatisticsController.instance.levelStars(mapIcon.name, 0);
                    starCountAll = StatisticsController.instance.levelStars(mapIcon.name);
                    if (!mapIcon.isShowed)
                    {
                        if (((TheGame.buildConfiguration.gameType == "shareware") && TheGame.instance.RegionIsUnlock(TheGame.instance.objectsLibrary.getLevelByName(level.levelName).regionName) ||
							(TheGame.buildConfiguration.gameType == "paid" && prevMapStarCount > 0)))
                        {
                            if (level.levelName == "Level_4_2")
                            {
                                StatisticsController.instance.addOtherCounter(StatisticsController.Counters.ShowVolcanoInside, 1);
                                changeVolcanoInsideAlphaWithCheck(1f, switchModTime);
                            }
                            if (level.levelName == "Level_5_1")
                            {
                                yield return new WaitForSeconds(switchModTime + 1f);
                                ScrollToIslande(mapIcon.transform.position);
                            }
                            if (level.levelName == "Level_1_2" || TheGame.buildConfiguration.gameType == "paid")
                            {
                                mapIcon.Unlock(0f);
                                mapIcon.HideStarsPanel(0f);
                            }
                            iconOpenTime = mapIcon.Show(showIconTime, showIconEffect);
                            if (level.levelName == "Level_1_2")
                            {
                                StartCoroutine(showTrainingHint());
                            }
                        }
                    }
                    if(prevMapStarCount >= starsForUnlockLevel)
                    {
                    
                        float iconUnlockTime = mapIcon.Unlock(showIconUnlockTime);
                        yield return null;
                        yield return new WaitForSeconds(iconUnlockTime);
                    }
                    else
                    {
                        mapIcon.StarsToUnlock = starsForUnlockLevel - prevMapStarCount;
                    }
                    if (starCountAll is int)
                    {
                        if (starCountAll.Value != mapIcon.starsCount)
                        {
                            if (level.levelName == "Level_5_1" || level.levelName == "Level_5_2" || level.levelName == "Level_5_3")
                            {
                                ScrollToIslande(mapIcon.transform.position);
                                yield return new WaitForSeconds(1f);
                            }
                            int prevStarCount = mapIcon.starsCount;
                            for (int i = mapIcon.starsCount + 1; i <= starCountAll; i++)
                            {
                                float starShowTime = mapIcon.ShowStar(showStarTime, showStarEffect[1]);
                                yield return new WaitForSeconds(starShowTime);
                            }
                            if (prevStarCount == 0)
                            {
                                switch (level.levelName)
                                {
                                    case "Level_1_2":
                                        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.MenuTraining, 1);
                                        guiPresentation = true;
                                        Tips.Tip tip18 = Array.Find(Tips.instance.tips, (obj) => { return obj.tipName == "Tutorial_18"; });
                                        tip18.tipType = Tips.Tip.TipType.Tip;
                                        Tips.instance.createNewTip(tip18);

                                        break;
                                    case "Level_1_3":
                                        Tips.Tip newTip = Array.Find(Tips.instance.tips, (obj) => { return obj.tipName == "Tutorial_16"; });
                                        newTip.tipType = Tips.Tip.TipType.Tip;
                                        Tips.instance.createNewTip(newTip);
                                        break;
                                    case "Level_2_1":
                                        NeedShowDiscount = true;
                                        break;
                                    case "Level_5_3":
                                        newTip = Array.Find(Tips.instance.tips, (obj) => { return obj.tipName == "Victory_1"; });
                                        newTip.tipType = Tips.Tip.TipType.Tip;
                                        if (!StatisticsController.instance.containValueInList(StatisticsController.Lists.Tips, newTip.tipName))
                                        {
                                            Tips.instance.createNewTip(newTip);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    changeRegionsFOWVisible(null, switchModTime, true);
                    if (StatisticsController.instance.containValueInList(StatisticsController.Lists.HardcoreMaps ,level.levelName) && !mapIcon.isHardcore)
                    {
                        yield return new WaitForSeconds(mapIcon.SetHardcore(0.5f, showHardcoreIconEffect));
                    }
                    int? lastModeStars = StatisticsController.instance.levelStars(level.levelName, 4);
                    if (lastModeStars is int && (int)lastModeStars > 0 && !mapIcon.isInferno)
                    {
                        yield return new WaitForSeconds(mapIcon.SetInferno(0.5f, null));
                    }
                }

                prevMapIsOpen = starCountAll is int;
                prevMapStarCount = starCountAll is int ? (int)starCountAll : 0;
            }
            yield return new WaitForSeconds(iconOpenTime);
        }
        if (guiPresentation)
        {
            guiPresentation = false;
            guiPresentationIsEnd = false;
            upgradeIsShowed = false;
            ShowMapGUI();
            yield return new WaitForSeconds(1f);
            showPanel();
            showSkilltree();
        }
        else
        {
            ShowMapGUI();
            SetInputEnable(true);
        }
        if (!isPhotoUpdated)
        {
            GUI_MapIcon.updateAllPhoto();
        }
        BackButton.instance.isEnable = true;
        BackButton.instance.Subscribe(GUI_MainScene.instance.ActivateMainScreen);



        foreach (GameObjectsLibrary.LevelMeta level in TheGame.instance.objectsLibrary.levels)
        {
            updateShowedStars(level.levelName);
        }
    }
    private void updateShowedStars(string levelName)
    {
        int showedStars = StatisticsController.instance.getCounterValue(levelName + "_ShowedStars");
        int currStars = StatisticsController.instance.levelStars(levelName) ?? 0;
        if (showedStars > currStars)
        {
            StatisticsController.instance.clearOtherCounter(levelName + "_ShowedStars");
            StatisticsController.instance.addOtherCounter(levelName + "_ShowedStars", currStars);
        }
    }

    private IEnumerator showTrainingHint()
    {
        yield return new WaitForSeconds(4f);
        PopupList.instance.showPopup("Training_1");
    }

    private GUI_MapIcon getMapIcon(string levelName)
    {
        return missions.FindChild(levelName).bindObject<GUI_MapIcon>();
    }

    #endregion

    private void zoomChange(float diff, float newSize)
    {
        float modifySize = (((newSize - 200f) * iconScaleMod) / 200f) + 1f;
        for (int i = 0; i < missions.childCount; i++)
        {
            missions.GetChild(i).localScale = new Vector3(modifySize, 1f, modifySize);
        }
    }

    private void changeVolcanoInsideAlphaWithCheck(float alpha, float duration)
    {
        if (alpha == 1 && StatisticsController.instance.getCounterValue(StatisticsController.Counters.ShowVolcanoInside) == 0)
        {
            alpha = 0f;
        }
        volcanoFade(alpha, duration);

    }
    private void ScrollToIslande(Vector3 scrollPosition)
    {
        iTween.ValueTo(Camera.main.gameObject, iTween.Hash(
                                "from", Camera.main.transform.position, "to", scrollPosition, "time", 1, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "camPositionChange", "onupdatetarget", gameObject
                            ));
    }

    private void camPositionChange(Vector3 newPosition)
    {
        Camera.main.GetComponent<Zoom>().addScrollAbsolute(newPosition.x, newPosition.z);

    }

    public void onFBLogin()
    {
        if (instance != null)
        {
            instance.ChangeFBLikeButtonVisibility(!VALRORIOSocial.isLogin());
        }
    }


    public void ChangeFBLikeButtonVisibility(bool isVisible)
    {
        ScreenPlacement socInfo = twitterButton.bindObject<ScreenPlacement>();
        socInfo.offsetPosition.x = isVisible ? twitterOffset_X : twitterOffset_X + socialButtonsOffset;
        socInfo.updatePosition();
        facebookButton.SetActive(isVisible);
    }
    public void ShopMessageClosed()
    {
        if (Camera.main != null && Camera.main.GetComponent<InputController>() != null)
        {
            Camera.main.GetComponent<InputController>().isInput = true;
        }
        changeRegionsFOWButtonEnable(true);
    }
    public void ShopMessageOpened()
    {
        if (Camera.main != null && Camera.main.GetComponent<InputController>() != null)
        {
            Camera.main.GetComponent<InputController>().isInput = false;
        }
        changeRegionsFOWButtonEnable(false);
    }

    #region ScreenActivation

    private enum ScreenType
    {
        MainScreen,
        MapScreen,
    }
    private ScreenType screenType;

    public void ActivateMainScreen(bool withAnimate = false)
    {
        isMainScreen = true;
        isMapScreen = false;
        StartCoroutine(ActivateScreenCoroutine(1f, Vector3.one, Vector3.one, cam.GetComponent<Zoom>().maxSize * sizeStartMod,
                                               initiateVignetting, initiateBlur, initialSaturation, withAnimate));
        if (withAnimate)
        {
          HideMapGUI(0.5f);
          GUI_MapIcon.FadeAllIcons(0f, 0.5f);
        }
        else
        {
          HideMapGUI(0f);
          GUI_MapIcon.FadeAllIcons(0f, 0f);
        }
		ChangeSocialGUIPosition(false, withAnimate);
        screenType = ScreenType.MainScreen;

        SetInputEnable(false);
        BackButton.instance.Subscribe(GUI_MainScene.instance.Exit);
    }

    public void ActivateMapScreen(bool withAnimate = false)
    {
        isMainScreen = false;
        isMapScreen = true;

        if (StatisticsController.instance.getCounterValue(StatisticsController.Counters.MainMapOpenCount) == 0)
        {
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.MainMapOpenCount, 1);
            VideoPlayer.instance.onPlayStart += onStartIntro;
            VideoPlayer.instance.onPlayEnd += onStopIntro;
            VideoPlayer.instance.PlayVideo("Intro.mp4");
        }
        else
        {
            StartCoroutine(ActivateScreenCoroutine(0f, Vector3.zero, Vector3.zero, cam.GetComponent<Zoom>().maxSize,
                                                   mapVignetting, mapBlur, mapSaturation, withAnimate));
            StartCoroutine(showMapChanges());
            ChangeSocialGUIPosition(true, withAnimate);
        }
        screenType = ScreenType.MapScreen;

        SetInputEnable(false);
    }


    private IEnumerator ActivateScreenCoroutine(float logoFadeTo, Vector3 playButtonScale, Vector3 creditButtonScale, float camSize, float vignetting, float blur, float saturation, bool withAnimate = false)
    {
        if (withAnimate)
        {
            iTween.Stop(gameObject);
            iTween.Stop(logo);
            iTween.Stop(playButton);
            iTween.Stop(creditsButton);
            iTween.Stop(cam.gameObject);
            iTween.Stop(volcanoInside.gameObject);
            yield return null;
            creditsButton.collider.enabled = false;

            iTween.ScaleTo(playButton, playButtonScale, 1.2f);
            iTween.ScaleTo(creditsButton, iTween.Hash("scale", creditButtonScale,
                                                      "time", 1.2f,
                                                      "oncompletetarget", gameObject,
                                                      "oncomplete", "buttonScaleComplete"));
            logoFade(logoFadeTo, 0.6f);
            if (zoom)
            {
                iTween.ValueTo(cam.gameObject, iTween.Hash(
                                "from", cam.orthographicSize, "to", camSize, "time", switchModTime, "easetype", iTween.EaseType.easeInOutQuad, "onupdate", "changeCamSize", "onupdatetarget", gameObject
                            ));
            }
            if (camVignetting)
            {
                iTween.ValueTo(cam.gameObject, iTween.Hash(
                                "from", camVignetting.enabled ? camVignetting.intensity : 0f, "to", vignetting, "time", switchModTime, "onupdate", "changeVignetting", "onupdatetarget", gameObject
                            ));
                iTween.ValueTo(cam.gameObject, iTween.Hash(
                                "from", camVignetting.blur, "to", blur, "time", switchModTime, "onupdate", "changeBlur", "onupdatetarget", gameObject
                            ));
            }
            if (camSaturation)
            {
                iTween.ValueTo(cam.gameObject, iTween.Hash(
                                "from", camSaturation.saturation, "to", saturation, "time", switchModTime, "onupdate", "changeSaturation", "onupdatetarget", gameObject
                            ));
            }
            changeVolcanoInsideAlphaWithCheck(logoFadeTo == 0 ? 1 : 0, switchModTime);
            changeRegionsFOWVisible(logoFadeTo == 0, logoFadeTo == 0 ? switchModTime : initialSaturation);
            yield return new WaitForSeconds(switchModTime);
        }
        else
        {
            logoFade(logoFadeTo, 0f);
            playButton.transform.localScale = playButtonScale;
            creditsButton.transform.localScale = creditButtonScale;
            if (zoom)
            {
                cam.orthographicSize = camSize;
            }
            if (camVignetting)
            {
                changeVignetting(vignetting);
                changeBlur(blur);
            }
            if (camSaturation)
            {
                camSaturation.saturation = saturation;
            }
            changeVolcanoInsideAlphaWithCheck(logoFadeTo == 0 ? 1 : 0, 0f);
            changeRegionsFOWVisible(logoFadeTo == 0, 0f);
        }


    }
    private void buttonScaleComplete()
    {
        creditsButton.collider.enabled = true;
    }

    public void ChangeSocialGUIPosition(bool hide, bool withAnimate)
    {
        StartCoroutine(ChangeSocialGUIPosition_Coroutine(hide, withAnimate));
    }

    private IEnumerator ChangeSocialGUIPosition_Coroutine(bool hide, bool withAnimate)
    {
        if (withAnimate)
        {
            iTween.Stop(socialButtons);
            yield return null;
            iTween.MoveTo(socialButtons, hide ? initialGUIPosition["Social"] + new Vector3(0f, 0f, -60f) : initialGUIPosition["Social"], 1.2f);
        }
        else
        {
            socialButtons.transform.position = hide ? initialGUIPosition["Social"] + new Vector3(0f, 0f, -60f) : initialGUIPosition["Social"];
        }
        if (!hide)
            GUI_MainScene.instance.ChangeGPGSButton(TheGame.gameService.IsAvaliable);

    }

    private void changeVignetting(float newValue)
    {
        if (newValue < 0.1f)
        {
            camVignetting.enabled = false;
        }
        else
        {
            if (!camVignetting.enabled)
            {
                camVignetting.enabled = true;
            }
            camVignetting.intensity = newValue;
        }

    }
    private void changeBlur(float newValue)
    {
        camVignetting.blur = newValue;
    }

    private void changeSaturation(float newValue)
    {
        camSaturation.saturation = newValue;
    }
    private void changeCamSize(float newValue)
    {
        zoom.changeZoomAbsolute(newValue);
    }

    private void onStartIntro()
    {
        VideoPlayer.instance.onPlayStart -= onStartIntro;
        iTween.AudioTo(GameObject.Find("Music").gameObject, 0f, 1f, 1.5f);
    }
    private void onStopIntro()
    {
        VideoPlayer.instance.onPlayEnd -= onStopIntro;
        iTween.AudioTo(GameObject.Find("Music").gameObject, AudioManager.instance.musicVolume, 1f, 2f);
        ActivateMapScreen();
    }

    #endregion

    #region Change fade

    public void ChangeFadeIcon(float newValue)
    {
        Color newColor = iconMaterial.GetColor("_Color");
        iconMaterial.SetColor("_Color", new Color(newColor.r, newColor.g, newColor.b, newValue));
    }

    public void ChangeFadeHell(float newValue)
    {
        Color newColor = hellMaterial.GetColor("_Color");
        hellMaterial.SetColor("_Color", new Color(newColor.r, newColor.g, newColor.b, newValue));
    }

    private void logoFade(float fadeValue, float duration)
    {
        if (duration>0)
        {
            iTween.ValueTo(logo, iTween.Hash(
                                    "from", logoSprite.color.a, "to", fadeValue, "time", duration, "onUpdate", "setLogoFade", "onUpdateTarget", gameObject
                                ));
        }
        else
        {
            setLogoFade(fadeValue);
        }

    }
    private void setLogoFade(float newValue)
    {
        Color newColor = logoSprite.color;
        newColor.a = newValue;
        logoSprite.SetColor(newColor);
    }
    private void volcanoFade(float fadeValue, float duration)
    {
        if (duration > 0)
        {
            iTween.ValueTo(volcanoInside.gameObject, iTween.Hash(
                                    "from", volcanoInside.color.a, "to", fadeValue, "time", duration, "onUpdate", "setVolcanoFade", "onUpdateTarget", gameObject
                                ));
        }
        else
        {
            setVolcanoFade(fadeValue);
        }
    }

    private void setVolcanoFade(float newValue)
    {
        Color newColor = volcanoInside.color;
        newColor.a = newValue;
        volcanoInside.SetColor(newColor);
    }


    #endregion

    #region FOW

    private const string FOWObjectNameTemplate = "FOW_{0}";

    private void changeRegionsFOWVisible(bool? isVisible, float duration, bool isUnlock = false)
    {
        bool actuallyVisible;
        Array.ForEach(TheGame.instance.objectsLibrary.regions, delegate (GameObjectsLibrary.RegionMeta region) {
            if (!isVisible.HasValue)
            {
                actuallyVisible = (TheGame.buildConfiguration.gameType == "shareware") && !TheGame.instance.RegionIsUnlock(region.regionName);
            }
            else
            {
                actuallyVisible = (TheGame.buildConfiguration.gameType == "shareware") && !TheGame.instance.RegionIsUnlock(region.regionName) && (bool)isVisible;
            }
            FOW_Effect regionFOW = getRegionFOW(region.regionName);
            if (regionFOW != null)
            {
                if (actuallyVisible)
                {
                    regionFOW.Show(duration, StatisticsController.instance.getCounterValue(StatisticsController.Counters.ShowShopButton)>0);
                }
                else if (isUnlock)
                {
                    regionFOW.Unlock(0.5f);
                }
                else
                {
                    regionFOW.Hide(duration);
                }
            }
        });

    }

    private void saveOpenedRegions()
    {
        GameObjectsLibrary.RegionMeta[] regions = TheGame.instance.objectsLibrary.regions;
        foreach (GameObjectsLibrary.RegionMeta region in regions)
        {
            if (StatisticsController.instance.TotalStars >= region.starsToUnlock && !StatisticsController.instance.containValueInList(StatisticsController.Lists.RegionsOpened, region.regionName))
            {
                StatisticsController.instance.addToList(StatisticsController.Lists.RegionsOpened, region.regionName);
            }
        }
    }

    private FOW_Effect getRegionFOW(string regionName)
    {
        return GameObject.Find(string.Format(FOWObjectNameTemplate, regionName)).bindObject<FOW_Effect>();
    }

    private void changeRegionsFOWButtonEnable(bool isEnable)
    {
        Array.ForEach(TheGame.instance.objectsLibrary.regions, delegate (GameObjectsLibrary.RegionMeta region)
        {
            FOW_Effect regionFOW = getRegionFOW(region.regionName);
            if (regionFOW != null)
            {
                regionFOW.changeButtonEnabled(isEnable);
            }

        });
    }
    #endregion

    #region GUIPresentation

    public void HideButtonsAndPanel()
    {
		if(StatisticsController.instance.getCounterValue(StatisticsController.Counters.MenuTraining) == 0)
		{
			initialGUIPosition["ButtonLibrary"] += new Vector3(120f, 0f, -80f);
			initialGUIPosition["ButtonProgress"] += new Vector3(60f, 0f, -80f);
			initialGUIPosition["ButtonUpgrade"] += new Vector3(180f, 0f, -80f);
			initialGUIPosition["ButtonLeaders"] += new Vector3(0f, 0f, -80f);
			initialGUIPosition["Panel"] += new Vector3(0f, 0f, 70f);
		}
    }
    private bool firstOpenScene = true;

    private bool mapIsChanged = false;

    #region Skilltree

    private void showPanel()
    {
        startGUIPresentation();
        initialGUIPosition["Panel"] += new Vector3(0f, 0f, -70f);
        ShowMapGUI(1f);
    }
    private void panelIsShowed()
    {
        StartCoroutine(panelPopups());
    }

    private IEnumerator panelPopups()
    {
        PopupList.instance.showPopup("Training_7", true);
        SetInputEnable(true);
        yield return null;
    }

    private GameObject newPopup = null;
    private void showSkilltree()
    {
        initialGUIPosition["ButtonUpgrade"] += new Vector3(0f, 0f, 80f);
        ShowMapGUI(1f, skilltreeShowed);
        Tips.Tip currentTip = Array.Find(Tips.instance.tips, (obj) => { return obj.tipName == "Tutorial_20"; });
        Tips.instance.createNewTip(currentTip);
        currentTip.tipDialog.onTipClose += gotoSkilltree;
        gui.FindChild("ButtonUpgrade").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = false;
    }
    private void skilltreeShowed()
    {

        gui.FindChild("ButtonUpgrade").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        panelIsShowed();
        changeRegionsFOWButtonEnable(true);
        upgradeIsShowed = true;
    }


    private void gotoSkilltree()
    {
        if(newPopup != null)
        {
            Destroy(newPopup);
        }
        GUI_MainScene.instance.Skilltree();
    }
    #endregion

    #region Library

    private void showLibrary()
    {
        initialGUIPosition["ButtonUpgrade"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonLibrary"] += new Vector3(0f, 0f, 80f);
        ShowMapGUI(1f, libraryShowed);
        gui.FindChild("ButtonLibrary").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = false;
    }
    private void libraryShowed()
    {
        gui.FindChild("ButtonLibrary").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        if(newPopup != null)
        {
            Destroy(newPopup);
        }
        newPopup = PopupList.instance.showPopup("Training_9");
        libIsShowed = true;
    }
    #endregion

    #region Progress

    private void showProgress()
    {
        initialGUIPosition["ButtonUpgrade"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonLibrary"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonProgress"] += new Vector3(0f, 0f, 80f);
        ShowMapGUI(1f, progressShowed);
        gui.FindChild("ButtonProgress").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = false;
    }
    private void progressShowed()
    {
        gui.FindChild("ButtonProgress").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        if (newPopup != null)
        {
            Destroy(newPopup);
        }
        newPopup = PopupList.instance.showPopup("Training_10");
        statIsShowed = true;
    }
    #endregion

    #region Leaders

    private void showLeaders()
    {
        initialGUIPosition["ButtonUpgrade"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonLibrary"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonProgress"] += new Vector3(-60f, 0f, 0f);
        initialGUIPosition["ButtonLeaders"] += new Vector3(0f, 0f, 80f);
        ShowMapGUI(1f, leadersShowed);
        gui.FindChild("ButtonLeaders").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = false;
    }
    private void leadersShowed()
    {
        gui.FindChild("ButtonLeaders").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        if (newPopup != null)
        {
            Destroy(newPopup);
        }
        newPopup = PopupList.instance.showPopup("Training_13");
        leadersIsShowed = true;
        endGUIPresentation();
    }
    #endregion

    private void startGUIPresentation()
    {
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.MenuTraining, 1);
        upgradeIsShowed = false;
        libIsShowed = false;
        statIsShowed = false;
        leadersIsShowed = false;
    }

    private void endGUIPresentation()
    {
        gui.FindChild("ButtonUpgrade").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        gui.FindChild("ButtonLibrary").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        gui.FindChild("ButtonProgress").FindChild("Back").GetComponent<UIButton>().controlIsEnabled = true;
        guiPresentationIsEnd = true;
    }
    private void OnEnable()
    {
        if (upgradeIsShowed && !libIsShowed)
        {
            showLibrary();
        }
        if (libIsShowed && !statIsShowed)
        {
            showProgress();
        }
        if (statIsShowed && !leadersIsShowed)
        {
            showLeaders();
        }
    }
    private void onMissionDialogOpen()
    {
        int starsCount;
        GameObject obj = GUI_MainScene.instance.missionDialog.GetLastButton(out starsCount);
        if (starsCount > 0 && !StatisticsController.instance.containValueInList(StatisticsController.Lists.Popups, "NewMode"))
        {
            Array.Find(PopupList.instance.popups, popup=> { return popup.popupId == "Training_12"; }).objectiveGO = obj;
            missionPopup = PopupList.instance.showPopup("Training_12");
            StatisticsController.instance.addToList(StatisticsController.Lists.Popups, "NewMode");
        }
    }

    private GameObject missionPopup = null;
    private void onMissionDialogClose()
    {
        if (missionPopup != null)
        {
            Destroy(missionPopup);
        }
    }
    #endregion

    protected virtual void OnlineStat_DAU()
    {
        Flurry.FlurrySendEvent(Flurry.FlurryEvents.DAU);
        Stat.instance.sendEvent(new StatEvent("DAU", -1, SystemInfo.deviceUniqueIdentifier));
    }
}
