/*
 * A defeat window with a counter that plays an opening sound. After setTotal it waits 0.5 seconds
 * through itweenWait, then hooks up the Restart and Quit buttons. Both buttons are ignored while
 * isAnimate is true.
 */
using UnityEngine;

public class Menu_Defeat : WindowWithCounter 
{
	void Start () 
	{
		AudioManager.instance.playSound("uiSFX/uiDefeatWindowOpen", gameObject, false, true);
	}
	
	protected override void setTotal()
	{
		base.setTotal();
		
		// itweenWait calls setButtonActions by name after the delay, so renaming that method
		// breaks the buttons.
		TheGame.instance.itweenWait(gameObject, 0.5f, "setButtonActions");
	}
	
	private void setButtonActions()
	{
		transform.FindChild("RestartButton").GetComponent<GUI_NinePath_Button>().onClick += Restart;
		transform.FindChild("QuitButton").GetComponent<GUI_NinePath_Button>().onClick += Quit;
	}

	protected void Quit()
	{
		if(isAnimate) return;
		
		TheGame.instance.QuitLevel(false);
	}
	
	protected void Restart()
	{
		if(isAnimate) return;
		
		TheGame.instance.RestartLevel(false);
	}
}
