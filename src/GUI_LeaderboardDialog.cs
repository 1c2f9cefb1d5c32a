/*
 * Leaderboard dialog with one tab window per network and a button for each that switches between
 * them. OpenDialog activates the object and starts the MaterialLoader; asyncOpen then runs once
 * loading is done, sets the level title, opens the Facebook tab, fades in and subscribes the back
 * button. CloseDialog reverses this: it unsubscribes back, deactivates the object, unloads the
 * materials and raises OnDialogClosed. The single instance is created from Resources on first
 * access.
 */
using UnityEngine;
using System;

public class GUI_LeaderboardDialog : MonoBehaviour 
{
	private const string DialogPath = "Leaderboard/Leaderboard";

	private static GUI_LeaderboardDialog instance_ = null;
	/// <summary>
	/// Instantiates the prefab on first access and reuses it afterwards; it does not search the
	/// scene.
	/// </summary>
	public static GUI_LeaderboardDialog instance
	{
		get
		{
			if(instance_ == null)
			{
				if(instance_ == null)
				{
					instance_ = (Instantiate(Resources.Load(DialogPath)) as GameObject).GetComponent<GUI_LeaderboardDialog>();
				}
			}
			return instance_;
		}
	}

	public GUI_LeadersWindow facebookWindow;
	public GUI_LeadersWindow gamecenterWindow;
	public GUI_LeadersWindow googleplayWindow;
	public GUI_LeadersWindow gamecirclesWindow;

	public GameObject facebookButton;
	public GameObject gamecenterButton;
	public GameObject googleplayButton;
	public GameObject gamecirclesButton;
	
	private SpriteText GUILevelName_;
	private SpriteText GUILevelName
	{
		get
		{
			if(GUILevelName_ == null)
			{
				GUILevelName_ = Utils.bindObject<SpriteText>("MissionName", transform);
			}
			return GUILevelName_;
		}
	}

	private string levelName = string.Empty;

	private MaterialLoader materialLoader_;
	private MaterialLoader materialLoader
	{
		get
		{
			if(materialLoader_ == null)
			{
				materialLoader_ = GetComponent<MaterialLoader>();
			}
			return materialLoader_;
		}
	}

	public System.Action OnDialogOpened;
	public System.Action OnDialogClosed;

	#region функции мелкого обращения
	
	void Start () 
	{
		// The Facebook button is always wired; the other buttons get handlers only if they are
		// active when Start runs.
		facebookButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openFacebook;
		if(gamecenterButton.activeSelf) gamecenterButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openGamecenter;
		if(googleplayButton.activeSelf) googleplayButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openGoogleplay;
		if(gamecirclesButton.activeSelf) gamecirclesButton.transform.Find("ActiveButton").GetComponent<GUI_NinePath_Button>().onClick += openGameCircle;
	}

	/// <summary>
	/// Swaps a tab button between its active and disabled versions, and sizes the disabled one to
	/// match so the layout does not move. Passing false marks the tab as the current one.
	/// </summary>
	private void changeButtonState(GameObject button, bool buttonEnable)
	{
		var activeButton = Utils.bindObject<GUI_NinePath_Button>("ActiveButton", button.transform);
		var disabledButton = Utils.bindObject<GUI_NinePath_Panel>("DisabledButton", button.transform);

		disabledButton.width = activeButton.width;
		disabledButton.height = activeButton.height;

		activeButton.gameObject.SetActive(buttonEnable);
		disabledButton.gameObject.SetActive(!buttonEnable);
	}

	private void openFacebook()
	{
		// Closes only the Google Play window and re-enables its button; the other tabs are left as
		// they are.
		facebookWindow.Open(levelName);
		changeButtonState(facebookButton, false);

		googleplayWindow.Close();
		changeButtonState(googleplayButton, true);
	}

	private void openGamecenter()
	{
		// The non-Facebook tabs close only the Facebook window and re-enable the Facebook button.
		gamecenterWindow.Open(levelName);
		facebookWindow.Close();

		changeButtonState(gamecenterButton, false);
		changeButtonState(facebookButton, true);
	}

	private void openGoogleplay()
	{
		googleplayWindow.Open(levelName);
		facebookWindow.Close();

		changeButtonState(googleplayButton, false);
		changeButtonState(facebookButton, true);
	}

	private void openGameCircle()
	{
		gamecirclesWindow.Open(levelName);
		facebookWindow.Close();
		
		changeButtonState(gamecirclesButton, false);
		changeButtonState(facebookButton, true);
	}

	public void CreateDialog()
	{
		// Leaves the dialog existing but inactive until OpenDialog.
		gameObject.SetActive(false);
	}

	public void OpenDialog(string lvlName)
	{
		// The back button is turned off while materials load; asyncOpen turns it back on.
		BackButton.instance.isEnable = false;

		levelName = lvlName;

		gameObject.SetActive(true);
		if(materialLoader != null)
		{
			// Removing before adding keeps a single handler even when OpenDialog is called
			// repeatedly.
			materialLoader.onLoad -= asyncOpen;
			materialLoader.onLoad += asyncOpen;
			materialLoader.load();
		}
	}

	void asyncOpen()
	{
		if(OnDialogOpened != null) 
		{
			OnDialogOpened();
		}
		if (GUI_MainScene.instance != null)
			GUI_MainScene.instance.ChangeDialog();

		// An empty level name means the all-levels board with a blank title. Otherwise the key
		// "[<level>/Title]" is localized.
		GUILevelName.Text = levelName == string.Empty ? string.Empty : TheGame.localization.getLocalizedString(string.Format("[{0}/Title]", levelName));

		openFacebook();
		Fader.instance.FadeOut(1f);

		BackButton.instance.isEnable = true;
		// Pressing back invokes the ExitSceneButton's configured method, the same as tapping that
		// button.
		BackButton.instance.Subscribe(
			()=>
			{
				UIButton closeBtn = transform.FindChild("ExitSceneButton").GetComponent<UIButton>();
				closeBtn.scriptWithMethodToInvoke.Invoke(closeBtn.methodToInvoke, 0);
			}
			);
	}

	public void CloseDialog()
	{
		BackButton.instance.Unsubscribe();

		gameObject.SetActive(false);
		if(materialLoader != null)
		{
			materialLoader.unload();
		}
		if(OnDialogClosed != null) {
			OnDialogClosed();
		}
	}

	#endregion
}
