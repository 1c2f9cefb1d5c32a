/*
 * Runs the main menu scene. Public button handlers switch between screen groups (map, library,
 * statistics, credits, shop, skill tree, leaderboard) behind a fade. activateObject starts the
 * fade and hands the target to onActivateObject, which opens it; ChangeDialog closes the
 * previously recorded screen, records the new one and fades out. Mission, intro and options
 * dialogs are loaded from Resources on first access; while mission or options dialogs are open,
 * camera input is off. The class also shows the Google Play Games sign-in or achievements button,
 * syncs achievements, picks the start profile and confirms quitting.
 */
using UnityEngine;

public class GUI_MainScene : MonoBehaviour
{
    private const string missionDialogPath = "GUI/Dialogs/Menu_Mission_New";
    private const string missionDialogIntroPath = "GUI/Dialogs/Menu_Mission_Video";
    private const string optionsDialogPath = "GUI/Dialogs/Menu_Pause(MainMenu)";
    /// <summary>
    /// One second, passed as the fade duration, and as the first argument of the fade started by
    /// activateObject.
    /// </summary>
    private const float fadeTime = 1f;

    private static GUI_MainScene instance_;

    public static GUI_MainScene instance
    {
        get
        {
            // Unity's overloaded bool test also treats a destroyed component as missing, so after
            // a scene reload the lookup runs again. A level has no "Common" object: there the
            // instance is null, as the leaderboard and skill tree dialogs opened in a level expect.
            if (!instance_ && GameObject.Find("Common") != null)
                instance_ = GameObject.Find("Common").gameObject.GetComponent<GUI_MainScene>();
            return instance_;
        }
    }

    /// <summary>
    /// Screen roots compared by reference in onActivateObject and ChangeDialog to decide which
    /// controller to open or close.
    /// </summary>
    public GameObject mapObjs, libObjs, statObjs, creditsObjs, mapShopObjs, defaultObj;
    public GUI_TowerHintParser hint;
    public Window_Profiles profilesWin;
    
    private GameObject socBtnGC;
    private GameObject socBtnGPGS;
    private GameObject socBtnAGC;
    private GameObject socBtnGPGSAchieve;
    
    /// <summary>
    /// currentActivateObject is the screen being opened; currentObject is the one ChangeDialog will
    /// close next. They differ between onActivateObject and the following ChangeDialog.
    /// </summary>
    private GameObject currentActivateObject, currentObject;
    /// <summary>
    /// Set at the end of Start, so a resume event that arrives earlier does not touch buttons that
    /// have not been looked up yet.
    /// </summary>
    private bool isAfterStart = false;
    
    private Window_Mission missionDialog_;

    public Window_Mission missionDialog
    {
        get
        {
            // Unity's null test also treats a destroyed dialog as missing, so the dialog is loaded
            // again. It is parented under mapObjs, so it lives in the map group's hierarchy.
            if (missionDialog_ == null)
            {
                GameObject dialogObj = Instantiate(Resources.Load(missionDialogPath)) as GameObject;
                dialogObj.transform.parent = mapObjs.transform;
                missionDialog_ = dialogObj.GetComponent<Window_Mission>();
            }

            return missionDialog_;
        }
    }

    private Window_Mission_Intro missionDialogIntro_;

    public Window_Mission_Intro missionDialogIntro
    {
        get
        {
            if(missionDialogIntro_ == null)
            {
                GameObject dialogObj = Instantiate(Resources.Load(missionDialogIntroPath)) as GameObject;
                dialogObj.transform.parent = mapObjs.transform;
                missionDialogIntro_ = dialogObj.GetComponent<Window_Mission_Intro>();
            }
            return missionDialogIntro_;
        }
    }

    private Menu_Pause optionsDialog_;

    private Menu_Pause optionsDialog
    {
        get
        {
            if (this.optionsDialog_ == null)
            {
                // Unlike the mission dialogs, the options dialog is not parented, so it stays at
                // the scene root.
                GameObject dialogObj = Instantiate(Resources.Load(optionsDialogPath)) as GameObject;
                optionsDialog_ = dialogObj.GetComponent<Menu_Pause>();
            }
            return this.optionsDialog_;
        }
    }
    
	private void Start () 
    {
        // The first argument is zero here, while activateObject passes fadeTime for it.
        Fader.instance.FadeIn(0, fadeTime);

        TheGame.instance.objectsLibrary.Create();
        // Both dialogs must exist before changeExitForSkilltree and changeExitForLeaderboard,
        // which search their child objects.
        GUI_SKTDialog.instance.CreateDialog();
        GUI_LeaderboardDialog.instance.CreateDialog();
        changeExitForSkilltree();
        changeExitForLeaderboard();

        // Reading missionDialog and optionsDialog here creates both dialogs, so their open and
        // close events are hooked before any button can open them.
        missionDialog.onOpen += onDialogOpen;
        missionDialog.onClose += onDialogClose;
        optionsDialog.onOpen += onDialogOpen;
        optionsDialog.onClose += onDialogClose;

        profilesWin = Window_Profiles.Create();

        // GameObject.Find only returns active objects, so the buttons are looked up before any of
        // them are deactivated below.
        socBtnGC = GameObject.Find("SocialGC");
        socBtnGPGS = GameObject.Find("SociaGPGS");
        socBtnGPGSAchieve = GameObject.Find("SociaGPGSAchieve");
        socBtnAGC = GameObject.Find("SociaAGC");
                
        //----------- GPGS SIGN_IN EVENT -------------
        TheGame.gameService.onAuthenticate -= onSignInEvent;
        TheGame.gameService.onAuthenticate += onSignInEvent;
        //----------- END GPGS SIGN_IN EVENT -------------

        socBtnGC.SetActive(false);
        socBtnGPGS.SetActive(true);
        socBtnAGC.SetActive(false);

        // The service is initialised only when the saved statistics say it was connected before.
        bool isAuthenticate = initGameCenter();
        // Syncs now or waits for the next authentication.
        SyncAchievements();
        // The default screen is opened directly, without the fade that activateObject adds.
        onActivateObject(defaultObj);

        ProfileWatcher.addProfileWatcher();

        isAfterStart = true;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause == false && isAfterStart)
        {
            // On resume, sign-in may have changed outside the app, so the button pair is
            // refreshed.
            ChangeGPGSButton(TheGame.gameService.IsAvaliable);
        }
    }
	
    private void OnDestroy()
    {
        profilesWin = null;
        missionDialog_ = null;
        // Clearing the static lets the instance getter look the component up again in the next
        // scene.
        instance_ = null;
    }

    private void changeExitForSkilltree()
    {
        // The skill tree's exit button is made to call Play on this component by name, so leaving
        // it fades back to the map.
        GUI_SKTDialog.instance.gameObject.transform.Find("GUI").Find("ExitSceneButton").GetComponent<UIButton>().scriptWithMethodToInvoke = this;
        GUI_SKTDialog.instance.gameObject.transform.Find("GUI").Find("ExitSceneButton").GetComponent<UIButton>().methodToInvoke = "Play";
    }

    private void changeExitForLeaderboard()
    {
        GUI_LeaderboardDialog.instance.gameObject.transform.Find("ExitSceneButton").GetComponent<UIButton>().scriptWithMethodToInvoke = this;
        GUI_LeaderboardDialog.instance.gameObject.transform.Find("ExitSceneButton").GetComponent<UIButton>().methodToInvoke = "Play";
    }

    private void openMissionDialog(string missionName)
    {
        missionDialog.Open(missionName);
    }

    private void activateObject(GameObject obj)
    {
        // onActivateObject runs when the fade completes and receives obj through
        // onCompleteParameter; it unsubscribes itself, so each call fires once.
        Fader.instance.FadeIn(fadeTime, fadeTime);
        Fader.instance.onComplete += onActivateObject;
        Fader.instance.onCompleteParameter = obj;
    }

    /// <summary>
    /// Empty means the general leaderboard; a level name limits it to that level.
    /// </summary>
    private string leadersForLevel = string.Empty;

    private void onActivateObject(object obj)
    {
        Fader.instance.onComplete -= onActivateObject;
        var oldObject = currentActivateObject;
        currentActivateObject = (GameObject)obj;

        if (currentActivateObject == GUI_SKTDialog.instance.gameObject) { GUI_SKTDialog.instance.OpenDialog();}
        if (currentActivateObject == GUI_LeaderboardDialog.instance.gameObject) { GUI_LeaderboardDialog.instance.OpenDialog(leadersForLevel); }

        // Example: from the library, Map calls activateObject(mapObjs); here oldObject is libObjs,
        // so the map controller opens and is told it came from the library.
        if (currentActivateObject == mapObjs)
        {
            if (oldObject == null || currentActivateObject != oldObject)
                GUI_MainMapController.instance.OpenDialog(oldObject);
            Debug.Log("review!");

            bool disableForum = false;
            // Each time the map screen is activated, the Android review prompt is requested with
            // localized title and text.
            EtceteraAndroid.askForReview(4, 24, 24, TheGame.localization.getLocalizedString("[Dialog/RateThisAppTitle]"),
                                TheGame.localization.getLocalizedString("[Dialog/RateThisApp]"), disableForum);
        }
        if (currentActivateObject == libObjs) { currentActivateObject.GetComponent<LibraryController>().OpenDialog(); }
        if (currentActivateObject == statObjs) { currentActivateObject.GetComponent<GUI_StatAchievController>().OpenDialog(); }
        if (currentActivateObject == mapShopObjs) { currentActivateObject.GetComponent<GUI_InGameShop>().OpenDialog(string.Empty); }
        // Credits differ from the other screens: ChangeDialog runs right away, closing the
        // previous screen, and then the credits object is simply enabled.
        if (currentActivateObject == creditsObjs)
        {
            instance.ChangeDialog();
            creditsObjs.SetActive(true);       
        }

    }

    /// <summary>
    /// Closes whichever screen currentObject refers to, then adopts currentActivateObject as
    /// current and fades out. A screen that stays open is closed on the next switch.
    /// </summary>
    public void ChangeDialog()
    {
        if (currentObject == GUI_SKTDialog.instance.gameObject) { GUI_SKTDialog.instance.CloseDialog();}
        if (currentObject == GUI_LeaderboardDialog.instance.gameObject) { GUI_LeaderboardDialog.instance.CloseDialog(); }

        
        if (currentObject == mapObjs)
        {            
            GUI_MainMapController.instance.CloseDialog(); 
        }
        if (currentObject == libObjs) { currentObject.GetComponent<LibraryController>().CloseDialog(); }
        if (currentObject == statObjs) { currentObject.GetComponent<GUI_StatAchievController>().CloseDialog(); }
        if (currentObject == mapShopObjs) { currentObject.GetComponent<GUI_InGameShop>().CloseDialog(); }
        if (currentObject == creditsObjs) { creditsObjs.SetActive(false); }
        currentObject = currentActivateObject;
        Fader.instance.FadeOut(fadeTime);
    }

    private void onDialogOpen()
    {
        // Map input from the main camera is blocked while a mission or options dialog is open.
        Camera.main.GetComponent<InputController>().isInput = false;
    }

    private void onDialogClose()
    {
        Camera.main.GetComponent<InputController>().isInput = true;
    }

    public void Options()
    {
        optionsDialog.Open();
        GUI_MapIcon.HideHint();
    }
    
    public void OpenBriefing(object button)
    {
        // The mission name is the name of the button's parent object.
        openMissionDialog((button as UIButton).transform.parent.name);
        GUI_MapIcon.HideHint();
    }

    public void OpenLevelHint(object button)
    {
        GUI_MapIcon.ShowHint(hint);
    }

    public void OpenLeaders(object button)
    {
        // Shows the same tower hint as OpenLevelHint.
        GUI_MapIcon.ShowHint(hint);
    }

    public void VideoIntro()
    {
        missionDialogIntro.Open();
        GUI_MapIcon.HideHint();
    }

    public void HideHintClick()
    {
        GUI_MapIcon.HideHint();
    }

    private void startLevel(string levelName)
    {
        TheGame.LoadLevel(levelName);
        GUI_MapIcon.HideHint();
    }

    public void ShowAchievements()
    {
        activateObject(statObjs);
        GUI_MapIcon.HideHint();
    }

    public void Skilltree()
    {
        activateObject(GUI_SKTDialog.instance.gameObject);
        GUI_MapIcon.HideHint();
    }

    public void LeaderboardForLevel(UIButton level)
    {
        // The level name is taken from the button's parent object, as in OpenBriefing.
        leadersForLevel = level.transform.parent.name;
        activateObject(GUI_LeaderboardDialog.instance.gameObject);
        GUI_MapIcon.HideHint();
    }

    public void Leaderboard()
    {
        leadersForLevel = string.Empty;
        activateObject(GUI_LeaderboardDialog.instance.gameObject);
        GUI_MapIcon.HideHint();
    }

    public void LeaderboardForLevel(string levelName)
    {
        leadersForLevel = levelName;
        activateObject(GUI_LeaderboardDialog.instance.gameObject);
        GUI_MapIcon.HideHint();
    }

    public void Library()
    {
        activateObject(libObjs);
        GUI_MapIcon.HideHint();
    }

    public void ShopOnLevel(string levelName)   
    {
        // Without a working store, the shop is not opened: an error message appears and the map
        // controller is told when it opens and closes.
        if (TheGame.store.storeIsAvailable())
        {
            // The back button stays off while the shop is shown.
            BackButton.instance.isEnable = false;
            activateObject(mapShopObjs);
            GUI_MainMapController.instance.HideMapGUI(fadeTime);
            GUI_MapIcon.HideHint();
        }
        else
        {
            Dialog_Message dialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]","[Message/Android/PlayMarketError]" , Dialog_Message.ButtonMode.Close);
            GUI_MainMapController.instance.ShopMessageOpened();
            dialog.onClose += GUI_MainMapController.instance.ShopMessageClosed;
        }
    }

    public void Shop()
    {
        ShopOnLevel(string.Empty);
        GUI_MapIcon.HideHint();
    }

    public void Play() 
    {      
        activateObject(mapObjs);
        GUI_MapIcon.HideHint();
    }

    public void Map()
    {
        activateObject(mapObjs);
        GUI_MapIcon.HideHint();
    }

    public void Credits()
    {
        BackButton.instance.isEnable = false;
        activateObject(creditsObjs);
        GUI_MapIcon.HideHint();
    }

    public void StartClick()
    {
        // Uses the last profile if it can be selected and is downloaded; otherwise the profile
        // window opens. The back button is disabled in both cases.
        ValrorioProfile profi = null;
        string lastName = StatisticsController.instance.sharedData.lastProfileName;

        if (!string.IsNullOrEmpty(lastName))
        {
            profi = StatisticsController.instance.selectProfile(lastName);
        }

        if (profi == null || !profi.downloaded)
        {
            ShowProfiles();
        }
        else
        {
            ActivateMapScreen();
        }

        BackButton.instance.isEnable = false;        
    }

    public void ShowProfiles()
    {
        // The social buttons are moved along with the profile window.
        profilesWin.Show(true);
        GUI_MainMapController.instance.ChangeSocialGUIPosition(true, true);
    }

    public void OpenTwitter()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");

    }

    public void ActivateMapScreen()
    {
        // The back button is unsubscribed before the map controller switches to the map screen.
        BackButton.instance.Unsubscribe();
        GUI_MainMapController.instance.ActivateMapScreen(true);
    }

    public void ActivateMainScreen()
    {
        // Statistics are saved before returning to the main screen.
        StatisticsController.instance.saveStorage();
        GUI_MainMapController.instance.ActivateMainScreen(true);

        var levelParser = FindObjectOfType<GUI_PopupParser>();
        // Each parent is null-checked before the grandparent name is compared, so a popup without
        // two parents is left alone.
        if (levelParser != null && levelParser.transform.parent != null && levelParser.transform.parent.parent != null && levelParser.transform.parent.parent.name == "Level_1_2") 
        {
            levelParser.Hide();
        }

        GUI_MapIcon.HideHint();
    }

    public void onGameCenter()
    {
        TheGame.gameService.ShowAchievements();
    }
    public void onGooglePlay()
    {
        // Removing before adding keeps one subscription per handler across repeated taps. Each
        // result handler removes both, so whichever fires first clears the pair.
        TheGame.gameService.onAuthenticateFailed -= GooglePlayServiceAuthenticatedFailed;
        TheGame.gameService.onAuthenticateFailed += GooglePlayServiceAuthenticatedFailed;

        TheGame.gameService.onAuthenticate -= GooglePlayServiceAuthenticated;
        TheGame.gameService.onAuthenticate += GooglePlayServiceAuthenticated;

        TheGame.gameService.Authenticate();
    }

    private void GooglePlayServiceAuthenticatedFailed()
    {
        TheGame.gameService.onAuthenticate -= GooglePlayServiceAuthenticated;
        TheGame.gameService.onAuthenticateFailed -= GooglePlayServiceAuthenticatedFailed;

        var dialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]", "[Message/Android/PlayGameError]", Dialog_Message.ButtonMode.Close);
    }

    private void GooglePlayServiceAuthenticated()
    {
        TheGame.gameService.onAuthenticateFailed -= GooglePlayServiceAuthenticatedFailed;
        TheGame.gameService.onAuthenticate -= GooglePlayServiceAuthenticated;

        ChangeGPGSButton(true);
    }
    public void onGooglePlayAchievements()
    {
        Achievements.instance.synthAchievesWithGC();
        TheGame.gameService.ShowAchievements();
    }
    public void onFacebookGroup()
    {
        // Handlers are attached only when the map controller exists, because onTryFBLogin calls
        // into it. Success and error share the same handler.
        if (GUI_MainMapController.instance != null)
        {
            VALRORIOSocial.onLogin += onTryFBLogin;
            VALRORIOSocial.onLoginError += onTryFBLogin;
        }
        VALRORIOSocial.login(true, true);
    }

    void onTryFBLogin()
    {
        VALRORIOSocial.onLogin -= onTryFBLogin;
        VALRORIOSocial.onLoginError -= onTryFBLogin;
        GUI_MainMapController.instance.onFBLogin();
    }

    public void onFacebookLike()
    {
        VALRORIOSocial.openFacebookGroup();
    }

    private bool initGameCenter(bool necessaryAuthenticate = false)
    {
        // necessaryAuthenticate forces initialisation; Start uses the default false, so only a
        // recorded connection initialises the service there.
        bool youCanUse = StatisticsController.instance.isGameCenterConnected || necessaryAuthenticate;

        if (youCanUse)
        {
            TheGame.gameService.Init();
        }

        return youCanUse;
    }

    private void SyncAchievements()
    {
        // Removing first keeps at most one subscription. While the service is unavailable, the
        // method re-registers itself and retries on the next authentication.
        TheGame.gameService.onAuthenticate -= SyncAchievements;

        if (TheGame.gameService.IsAvaliable)
        {
            Achievements.instance.synthAchievesWithGC();
        }
        else
        {
            TheGame.gameService.onAuthenticate += SyncAchievements;
        }
    }

    void onSignInEvent()
    {
        ChangeGPGSButton(TheGame.gameService.IsAvaliable);
    }

    public void ChangeGPGSButton(bool isAuthenticate)
    {
        // When the looked-up buttons exist, the sign-in button shows while signed out and the
        // achievements button shows while signed in.
        if (socBtnGC != null && socBtnGPGSAchieve != null && socBtnAGC != null)
        {
            socBtnGPGS.SetActive(!isAuthenticate);
            socBtnGPGSAchieve.SetActive(isAuthenticate);
        }
    }

    private Dialog_Message exitMessage = null;

    public void Exit()
    {
        // A yes/cancel confirmation; only yes leads to ExitMessageQuit.
        exitMessage = Dialog_Message.OpenNewDialog(string.Empty, "[GUI/QuitMessage]", Dialog_Message.ButtonMode.YesCancel);
        exitMessage.onYes += ExitMessageQuit;
    }

    private void ExitMessageQuit()
    {
        Debug.Log("Exit!");
        // Storage is saved before quitting so statistics are kept.
        StatisticsController.instance.saveStorage();
        Application.Quit();
    }
}
