/*
 * A dialog reporting that the game has expired, with only a quit button. create reuses an existing
 * object named GameHasExpired, or instantiates the prefab and gives it that name, so repeated
 * calls lead to one dialog. Start plays the defeat sound and makes the quit button call close.
 */
using UnityEngine;

public class GameHasExpired : BaseGuiControl
{
	#region Path constants
	public static readonly string ResourcePath = "GUI/Dialogs/GameHasExpired";
	public static readonly string DialogName = "GameHasExpired";
	#endregion
	
	#region Variables
	private GUI_NinePath_Button quitButton_;
	#endregion
	
	#region Functions
	public static GameHasExpired create()
	{
		GameObject newInstance = GameObject.Find(DialogName);
		if(newInstance == null)
		{
			newInstance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(ResourcePath));
			newInstance.name = DialogName;
		}
		return newInstance.GetComponent<GameHasExpired>();
	}
	#endregion
	
	#region Unity functions
	private void Start () 
	{
		AudioManager.instance.playSound("uiSFX/uiDefeatWindowOpen", gameObject, false, true);
		
		quitButton_ = bindControl<GUI_NinePath_Button>("QuitButton");
		quitButton_.onClick += new GUI_NinePath_Button.onClick_(onQuitClick);
	}
	#endregion
	
	#region functions
	private void onQuitClick()
	{
		close();
	}
	#endregion
}
