/*
 * Pause window that edits three settings: a health-bar toggle drawn as a slider that settles at 0
 * or 1, and music and sound volumes that are written to AudioManager as their sliders move. Open
 * waits for the in-game GUI to hide, if there is one, then has the MaterialLoader load and shows
 * the window in asyncOpen, which snapshots the current settings as defaults and routes the back
 * button to Cancel. Okay saves the live values, Cancel writes the snapshot back and saves it, and
 * both end in Close. Quit and Restart hand control to a notification dialog instead.
 */
using UnityEngine;
using System;

public class Menu_Pause : Window 
{
    /// <summary>
    /// Last settled health-bar position. It is only ever assigned 0 or 1, in setHealthBarValue.
    /// healthBarInput compares it with the slider to tell a plain tap from a drag.
    /// </summary>
    float healthBarValue;

    UISlider hbSlider;
    UISlider musicSlider;
    UISlider soundSlider;

    UIButton buttonSoundOn;
    UIButton buttonSoundOff;
    UIButton buttonMusicOn;
    UIButton buttonMusicOff;

    /// <summary>
    /// Settings captured in asyncOpen on each open and restored by Cancel.
    /// </summary>
    float defaultMusic;
    float defaultSounds;
	bool defaultHB;
	
	MaterialLoader materialLoader_;
	
	public Action onOpen;
	public Action onClose;
    void Start()                                                                      
    {
        base.Start();

        // FindChild returns null for a missing child, so a renamed child makes the chained call
        // throw NullReferenceException.
        hbSlider = base.transform.FindChild("HelthBar_Check").FindChild("HelthBar_Slider").GetComponent<UISlider>();
        musicSlider = base.transform.FindChild("Music_Check").FindChild("Music_Slider").GetComponent<UISlider>();
        buttonMusicOn = base.transform.FindChild("Music_Check").FindChild("MusicOn_Button").GetComponent<UIButton>();
        buttonMusicOff = base.transform.FindChild("Music_Check").FindChild("MusicOff_Button").GetComponent<UIButton>();
        soundSlider = base.transform.FindChild("Sound_Check").FindChild("Sound_Slider").GetComponent<UISlider>();
        buttonSoundOn = base.transform.FindChild("Sound_Check").FindChild("SoundOn_Button").GetComponent<UIButton>();
        buttonSoundOff = base.transform.FindChild("Sound_Check").FindChild("SoundOff_Button").GetComponent<UIButton>();

        // bindObject can return null, so each of these buttons is optional and is wired only if
        // found.
        GUI_NinePath_Button buttonResume = Utils.bindObject<GUI_NinePath_Button>("ResumeButton", base.transform);
        if (buttonResume != null)
        {
            buttonResume.onClick += new GUI_NinePath_Button.onClick_(Resume);
        }        

        GUI_NinePath_Button buttonRestart = Utils.bindObject<GUI_NinePath_Button>("RestartButton", base.transform);
        if (buttonRestart != null)
        {
            buttonRestart.onClick += new GUI_NinePath_Button.onClick_(Restart);
        }

        GUI_NinePath_Button buttonQuit = Utils.bindObject<GUI_NinePath_Button>("QuitButton", base.transform);
        if (buttonQuit != null)
        {
            buttonQuit.onClick += new GUI_NinePath_Button.onClick_(Quit);
        }
        
        GUI_NinePath_Button buttonOkay = Utils.bindObject<GUI_NinePath_Button>("OkayButton", base.transform);
        if (buttonOkay != null)
        {
            buttonOkay.onClick += new GUI_NinePath_Button.onClick_(Okay);
        }

        GUI_NinePath_Button buttonCancel = Utils.bindObject<GUI_NinePath_Button>("CancelButton", base.transform);
        if (buttonCancel != null)
        {
            buttonCancel.onClick += new GUI_NinePath_Button.onClick_(Cancel);
        }

        // The health bar reads raw pointer input so that taps and releases can become an animated
        // snap, while the volume sliders react to every value change.
        hbSlider.AddInputDelegate(healthBarInput);
        musicSlider.AddValueChangedDelegate(setMusicValue);
        soundSlider.AddValueChangedDelegate(setSoundValue);

        // Stays hidden until asyncOpen activates it.
        gameObject.SetActive(false);   
		
		materialLoader_ = GetComponent<MaterialLoader>();
    }

    protected void Quit()
    {
        UnityEngine.Object notificationResource = Resources.Load("GUI/Dialogs/Menu_Notification");
        GameObject notificationObject = Instantiate(notificationResource) as GameObject;
        notificationObject.GetComponent<Menu_Notification>().pauseWin = gameObject;
        notificationObject.GetComponent<Menu_Notification>().notificationMode = Menu_Notification.NotificationMode.Quit;

        // Hides without calling Close, so materials stay loaded and onClose does not fire.
        gameObject.SetActive(false);                                           
    }

    protected void Restart()
    {
        UnityEngine.Object notificationResource = Resources.Load("GUI/Dialogs/Menu_Notification");
        GameObject notificationObject = Instantiate(notificationResource) as GameObject;
        notificationObject.GetComponent<Menu_Notification>().pauseWin = gameObject;
        notificationObject.GetComponent<Menu_Notification>().notificationMode = Menu_Notification.NotificationMode.Restart;

        // Same handoff as Quit, with Restart mode.
        gameObject.SetActive(false);                                        
    }

	void Resume()
    {
        // Volume and health-bar edits are already applied live, so this keeps them without saving
        // storage.
        Close();
    }

    void Okay()
    {
        StatisticsController.instance.saveStorage();
        Close();
    }

    void Cancel()
    {
        // Reverts to the values captured when the window opened, then persists them.
        AudioManager.instance.musicVolume = defaultMusic;
        AudioManager.instance.sfxVolume = defaultSounds;
        StatisticsController.instance.enableHealthBar = defaultHB;

        StatisticsController.instance.saveStorage();
        Close();
    }

    void healthBarInput(ref POINTER_INFO ptr)
    {     
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            // If the slider still sits on the settled value, the tap toggles it, e.g. settled 0
            // and value 0 tweens to 1. A dragged slider snaps to whichever end it passed: from
            // settled 0, a value of 0.7 goes to 1 and 0.3 goes back to 0.
            if (healthBarValue == hbSlider.Value)
            { 
                changeHpBarTween(hbSlider.Value == 0 ? 1 : 0);
            }
            else if (healthBarValue == 0.0f)
            {
                changeHpBarTween(hbSlider.Value > 0.5f ? 1 : 0);
            }
            else if (healthBarValue == 1.0f)
            { 
                changeHpBarTween(hbSlider.Value < 0.5f ? 0 : 1);
            }
        }

        if ((ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE) ||
            (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)) 
        {
            // Releasing rounds to the nearest end, e.g. 0.6 tweens to 1.
            changeHpBarTween(Mathf.RoundToInt(hbSlider.Value));
        }
    }

    void changeHPBar()
    {
        // Tweens to 1 only when the slider is exactly 0, and otherwise to 0.
        changeHpBarTween( hbSlider.Value == 0 ? 1 : 0 );  
    }

    void changeHpBarTween(int val)
    {
        // iTween calls setHealthBarValue by name on each update as it moves linearly at speed 5.
        // ignoretimescale keeps the tween running while the time scale is zero.
        iTween.ValueTo(gameObject, iTween.Hash("from", hbSlider.Value, "to", val, "speed", 5.0f, "easetype", "linear",
                                                        "onupdate", "setHealthBarValue", "ignoretimescale", true));

    }

    void musicOn() { musicSlider.Value = 1.0f; }
    void musicOff() { musicSlider.Value = 0.0f; }

    void soundOn() { soundSlider.Value = 1.0f; }
    void soundOff() { soundSlider.Value = 0.0f; }

    void setHealthBarValue(float newValue)
    {
        // Guards against a callback before Start has found the slider.
        if (hbSlider == null) return;

        hbSlider.Value = newValue;
        // Intermediate tween frames only move the slider. The setting is committed only when it
        // lands exactly on an end.
        if (newValue == 1.0f || newValue == 0.0f)
        {
            healthBarValue = newValue;
            StatisticsController.instance.enableHealthBar = healthBarValue == 1.0f;            
        }
    }    

    void setMusicValue(IUIObject sliderObject)
    {
        UISlider objectSlider = sliderObject as UISlider;
        // Disables On at full volume and Off at zero. Any value between, e.g. 0.4, leaves both
        // enabled.
        if (objectSlider.Value == 1.0f)
        { 
            buttonMusicOn.controlIsEnabled = false;
        }
        else
        {
            buttonMusicOn.controlIsEnabled = true; 
        }

        if (objectSlider.Value == 0.0f)
        {
            buttonMusicOff.controlIsEnabled = false;
        }
        else
        {
            buttonMusicOff.controlIsEnabled = true;
        }

		setMusic(objectSlider.Value);
    }

    void setSoundValue(IUIObject sliderObject)
    {
        UISlider objectSlider = sliderObject as UISlider;
        if (objectSlider.Value == 1.0f)
        {
            buttonSoundOn.controlIsEnabled = false;
        }
        else
        {
            buttonSoundOn.controlIsEnabled = true;
        }

        if (objectSlider.Value == 0.0f)
        {
            buttonSoundOff.controlIsEnabled = false;
        }
        else
        {
            buttonSoundOff.controlIsEnabled = true;
        }

		setSound(objectSlider.Value);
    }	
	
	void setMusic(float newValue)
	{	
		AudioManager.instance.musicVolume = newValue;			
	}
	
	float getMusic()
	{
		return AudioManager.instance.musicVolume;
	}
	
	void setSound(float newValue)
	{
		AudioManager.instance.sfxVolume = newValue;		
	}
	
	float getSound()
	{
		return AudioManager.instance.sfxVolume;
	}

	public void Open()
	{
        // Kept off while opening is pending, until asyncOpen re-enables it with Cancel subscribed.
        BackButton.instance.isEnable = false;
		
		if(GUI_InGame.instance != null)
		{
			// Opening is deferred until the in-game GUI reports it is hidden.
			GUI_InGame.instance.onGUIHide += OpenWithDelay;
		}
		else
		{
			OpenWithDelay();
		}
	}
	
	void OpenWithDelay()
	{
		if(GUI_InGame.instance != null)
		{
			// Removes itself so that one hide event opens the window only once.
			GUI_InGame.instance.onGUIHide -= OpenWithDelay;
		}

		if(materialLoader_ != null)
		{
			// Removing first stops repeated opens from stacking duplicate onLoad handlers.
			// asyncOpen runs only through this event.
			materialLoader_.onLoad -= asyncOpen;
			materialLoader_.onLoad += asyncOpen;
			materialLoader_.load();
		}
	}

	void asyncOpen()
	{
		// Health bar is set first so that healthBarValue matches the stored flag before it is
		// copied into the slider's default.
		setHealthBarValue(StatisticsController.instance.enableHealthBar ? 1.0f : 0.0f);
		hbSlider.Value = hbSlider.defaultValue = healthBarValue;
		defaultHB = StatisticsController.instance.enableHealthBar;
		// The volume is read once and used as the slider value, the slider default and the Cancel
		// snapshot.
		musicSlider.Value = musicSlider.defaultValue = defaultMusic = getMusic();
		soundSlider.Value = soundSlider.defaultValue = defaultSounds = getSound();	
		
		gameObject.SetActive(true);

        AudioManager.instance.playSound("uiSFX/uiWindowOpen", gameObject, false, true);			
		
		if(onOpen != null)
		{
			onOpen();
		}
		
        BackButton.instance.isEnable = true;
        // The back button then acts as Cancel.
        BackButton.instance.Subscribe(Cancel);    		
	}

	public void Close()
	{
		if(materialLoader_ != null)
		{
			// Materials loaded in OpenWithDelay are released here on every close path.
			materialLoader_.unload();
		}
		
		gameObject.SetActive(false);
		
		if(onClose != null)
		{
			onClose();
		}
		
        // Releases the back-button subscription made in asyncOpen.
        BackButton.instance.Unsubscribe();
	}
	
	public void Create()
	{
		
	}
}
