/*
 * Shows a small intro window with a title and description. Its watch button plays the intro video
 * at 0.5 and closes the window.
 */
using UnityEngine;


public class Window_Mission_Intro : Window {
	public bool isShowed {
		get { return gameObject.activeSelf; }
	}
	
	protected override void Start() {
		base.Start();
		
		var cancel = transform.FindChild("CancelButton").GetComponent<GUI_NinePath_Button>();
		cancel.onClick += Close;

		var watch = transform.FindChild("WatchButton").GetComponent<GUI_NinePath_Button>();
		watch.onClick += WatchVideo;
	}
	
	/// <summary>
	/// The window is closed right after the video starts, which brings back the map GUI.
	/// </summary>
	private void WatchVideo() {
		

		VideoPlayer.instance.PlayVideo("Intro.mp4", 0.5f);
		Close();
	}
	
	public void Open() {
		// Resetting before setString clears any previously parsed text.
		gameObject.GetComponent<MissionParser>().reset();
		gameObject.GetComponent<MissionParser>().setString(new string[] { "[VideoIntro/Title]", "[VideoIntro/Description]" });
	
		AudioManager.instance.playSound("uiSFX/uiWindowOpen", gameObject);
		GUI_MainMapController.instance.HideMapGUI();
		
		gameObject.SetActive(true);
	}
	
	public void Close() {
		gameObject.SetActive(false);
		GUI_MainMapController.instance.ShowMapGUI();
	}
}
