/*
 * Shows and hides the in-game HUD panels and opens the skill tree and leaderboard dialogs behind a
 * fade. hideGui works at once; showGui waits for the MaterialLoader to finish loading and then
 * runs asyncShow. If hideGui is called with lockGUI, showGui is ignored until it is called with
 * unlockGUI; asyncShow clears the lock. The dialog openers fade to full cover, open the dialog
 * when the fade completes and point the dialog's exit button back here.
 */
using UnityEngine;

public class GUI_InGame : MonoBehaviour
{
	public Fader fader;

    const float fadeIntensity = 0.25f;
	
	private bool GUIShowed = true;
	
	private static GUI_InGame instance_;
	private static MaterialLoader materialLoader_ = null;
	/// <summary>
	/// Looked up by the object name "GUI_InGame" and cached after the first hit.
	/// </summary>
	public static GUI_InGame instance {
		get {
			if (instance_ == null) {
				GameObject go = GameObject.Find ("GUI_InGame");
				if (!!go)
					instance_ = go.GetComponent<GUI_InGame>();
			}
			return instance_;
		}
	}

    /// <summary>
    /// Kept static because asyncShow runs as a parameterless load callback.
    /// </summary>
    private static bool showTipsTemp;
    private static bool unlockGUITemp;
    
    public void showDebugButtonClick()
    {
		GameSettings.instance.changeShownDebugInfo();
    }
    
	void Start()
	{
		materialLoader_ = GetComponent<MaterialLoader>();
		GUILocked = false;
		GUI_Info.instance.onPanelShow += new System.Action(guiShowed);
		GUI_Info.instance.onPanelHide += new System.Action(guiHided);
	}
		
	public System.Action onGUIShow;
	public System.Action onGUIHide;
	
	private static bool GUILocked = false;
	
	/// <summary>
	/// Removing new delegate instances works because delegates compare equal by target and method.
	/// </summary>
	void OnDestroy()
    {
		GUI_Info.instance.onPanelShow -= new System.Action(guiShowed);
		GUI_Info.instance.onPanelHide -= new System.Action(guiHided);
    }
	
	private void guiShowed()
	{
		if (onGUIShow != null) onGUIShow ();
	}
	
	/// <summary>
	/// Unloads the HUD materials when the info panel hides, so the next showGui loads them again.
	/// </summary>
	private void guiHided()
	{
		if (onGUIHide != null) onGUIHide ();
		if (materialLoader_ != null)
			materialLoader_.unload();
	}
	
	/// <summary>
	/// Does nothing before Start has set materialLoader_. Removing before adding keeps repeated
	/// calls from stacking the callback.
	/// </summary>
	public static void showGui(bool showTips = true, bool unlockGUI = false)
	{
		if (GUILocked && !unlockGUI)
		{
			return;
		}
		showTipsTemp = showTips;
		unlockGUITemp = unlockGUI;
		
		if (materialLoader_ != null)
		{
			materialLoader_.onLoad -= new System.Action(asyncShow);
			materialLoader_.onLoad += new System.Action(asyncShow);
			materialLoader_.load();
		}
	}
	
	private static void asyncShow()
	{
		GUILocked = false;
        GUI_Abilities.instance.showAbilities();
        GUI_Info.instance.show();
        if (showTipsTemp) GUI_TipsPanel.instance.show();
		GUI_Startwave.instance.showStartWave(false);
		GUI_BuildMenu.instance.menuEnable = true;
		Fader fader = GUI_InGame.instance.fader;
		if(fader != null)
			fader.FadeOut(0.3f);
	}
    
	public static void hideGui(bool hideTips = true, bool lockGUI = false, bool isFade = true)
	{
        GUI_Abilities.instance.hideAbilities();
        GUI_Info.instance.hide();
        if (hideTips) GUI_TipsPanel.instance.hide();
		GUI_Startwave.instance.hideStartWave(false);
		GUI_BuildMenu.instance.closeMenuWithCheck();
		GUI_BuildMenu.instance.menuEnable = false;
		if(isFade)
		{
			Fader fader = GUI_InGame.instance.fader;
			if(fader != null)
				fader.FadeIn(0.6f, fadeIntensity);
		}
		
        // A lock can only be set here, never cleared.
        if(!GUILocked) GUILocked = lockGUI;
	}
	/// <summary>
	/// Space toggles the HUD without a fade. The flag flips even when showGui is blocked by the
	/// lock.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			if(GUIShowed)
			{
				hideGui(true, false, false);
			}
			else
			{
				showGui(true, false);
			}
			GUIShowed = !GUIShowed;
		}
	}

    //-----------------Skilltree open events
	void showSkilltree()
	{
		// Full-strength fade; the dialog opens once it completes.
		Fader.instance.FadeIn(1.0f, 1f);
		Fader.instance.onComplete += openSKT;
        GUI_SKTDialog.instance.transform.FindChild("GUI").FindChild("ExitSceneButton").GetComponent<UIButton>().scriptWithMethodToInvoke = this;
        GUI_SKTDialog.instance.transform.FindChild("GUI").FindChild("ExitSceneButton").GetComponent<UIButton>().methodToInvoke = "closeSkilltree";
	}

    void closeSkilltree()
	{
		Fader.instance.FadeIn(1.0f, 1f);
		Fader.instance.onComplete += closeSKT;
	}

	/// <summary>
	/// Unsubscribes itself so later fades don't reopen the dialog.
	/// </summary>
	void openSKT(object obj)
	{
		Fader.instance.onComplete -= openSKT;
		GUI_SKTDialog.instance.OpenDialog();
	}
	
	/// <summary>
	/// Refreshes the wave buttons, since skill tree changes may affect them, then fades back in.
	/// </summary>
	void closeSKT(object obj)
	{
		Fader.instance.onComplete -= closeSKT;
		GUI_SKTDialog.instance.CloseDialog();
		GUI_Info.instance.updateWaveDialogButtons();
		Fader.instance.FadeOut();
	}
	//--------------------------------------
	
	//-----------------Leaderboards open events------
	public void showLeaders()
	{
		Fader.instance.FadeIn(1.0f, 1f);
		Fader.instance.onComplete += openLeadersFader;
        GUI_LeaderboardDialog.instance.transform.FindChild("ExitSceneButton").GetComponent<UIButton>().scriptWithMethodToInvoke = this;
        GUI_LeaderboardDialog.instance.transform.FindChild("ExitSceneButton").GetComponent<UIButton>().methodToInvoke = "closeLeaders";
	}
	
	public void closeLeaders()
	{
		Fader.instance.FadeIn(1.0f, 1f);
		Fader.instance.onComplete += closeLeadersFader;
	}
	
	void openLeadersFader(object obj)
	{
		Fader.instance.onComplete -= openLeadersFader;
		GUI_LeaderboardDialog.instance.OpenDialog(Application.loadedLevelName);
	}
	
	void closeLeadersFader(object obj)
	{
		Fader.instance.onComplete -= closeLeadersFader;
		GUI_LeaderboardDialog.instance.CloseDialog();
		Fader.instance.FadeOut();
	}
	//--------------------------------------
}
