/*
 * A confirmation window for quitting or restarting a mission. Setting notificationMode rewrites
 * the title and the confirm button's label with localisation keys. The confirm button, the
 * QuitButton child, then quits or restarts and saves statistics. Cancel, also bound to the back
 * key, reactivates pauseWin if it is set and destroys the window.
 */
using UnityEngine;

public class Menu_Notification : Window
{
	public enum NotificationMode
	{
		Quit,
		Restart
	}
	
	private NotificationMode notificationMode_;
	public NotificationMode notificationMode
	{
		get { return notificationMode_; }
		set
		{
			notificationMode_ = value;
			// Reads the Title and QuitButton children directly, so it can be set before Start.
			switch(notificationMode_)
			{
				case NotificationMode.Quit:
				{
					string title = "[GUI/QMission]";
					string button = "[GUI/Quit]";
					transform.FindChild("Title").GetComponent<LocalText>().template = title;
					transform.FindChild("Title").GetComponent<LocalText>().Translate();
					transform.FindChild("QuitButton").GetComponent<GUI_NinePath_Button>().label = button;
					break;
				}
				case NotificationMode.Restart:
				{
					string title = "[GUI/RMission]";
					string button = "[GUI/Restart]";
					transform.FindChild("Title").GetComponent<LocalText>().template = title;
					transform.FindChild("Title").GetComponent<LocalText>().Translate();
					transform.FindChild("QuitButton").GetComponent<GUI_NinePath_Button>().label = button;
					break;
				}
			}
		}
	}
	
	public GameObject pauseWin = null;
	
	private void Start () 
	{
		transform.FindChild("CancelButton").GetComponent<GUI_NinePath_Button>().onClick += Cancel;
		transform.FindChild("QuitButton").GetComponent<GUI_NinePath_Button>().onClick += QuitRestartAction;

		// Cancel removes this subscription when the back key or the button closes the window.
		BackButton.instance.Subscribe(Cancel);
	}
	
	private void Cancel()
	{
		BackButton.instance.Unsubscribe();
		
		if(pauseWin)
		{ 
			pauseWin.SetActive(true); 
		}
		Destroy(gameObject);
	}
	
	protected void Quit()
	{
		TheGame.instance.QuitLevel(true);
		StatisticsController.instance.saveStorage();
	}
	
	protected void Restart()
	{
		TheGame.instance.RestartLevel(true);
		StatisticsController.instance.saveStorage();
	}
	
	private void QuitRestartAction()
	{
		// If notificationMode is never set, it holds Quit, the enum's default, while the title and
		// label keep their prefab text.
		switch(notificationMode)
		{
			case NotificationMode.Quit:
				Quit();
				break;
			case NotificationMode.Restart:
				Restart();
				break;
		}
	}
}
