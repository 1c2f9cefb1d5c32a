/*
 * Lists the player's profiles in a scroll list and lets them open, create or delete one. Show
 * reloads the profile list from StatisticsController before building buttons. While enabled, the
 * window rebuilds the buttons whenever ProfilesManager reports a list change. Deleting goes
 * through a confirmation panel: the chosen name is stored when the delete button is clicked and
 * used when the confirm button is pressed. The back button is subscribed to close whichever of the
 * window or the confirmation panel is on top.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Window_Profiles : Window { 
	#region consts

	private const int MAX_PROFILE_COUNT =						10;
	private const int DEFAULT_PROFILE_COUNT =					3;

	#endregion

	#region fields

	private List<ValrorioProfile> 					profiles_ = null;
	private UIScrollList 						scrollList_ = null;
	private Transform 							notificationWindow_ = null;

	private string 								deletedProfileName;
	private bool 								showWithAnimate = true;

	#endregion

	#region properties

	private UIScrollList scrollList {
		get {
			if(scrollList_ == null) {
				scrollList_ = Utils.bindObject<UIScrollList>("ProfilesScroller", transform);
			}
			return scrollList_;
		}
	}

	private Transform notificationWindow {
		get {
			if(notificationWindow_ == null) {
				notificationWindow_ = Utils.bindObject<Transform>("Notification", transform);
			}
			return notificationWindow_;
		}
	}
	#endregion

	#region methods

	
	#region MonoBehaviour methods
	
	protected override void Start() {
		// Notification handlers are attached before base.Start runs.
		scrollList.transform.Rotate(90, 0, 0);
		notificationWindow.gameObject.SetActive(false);

		notificationWindow.FindChild("QuitButton").GetComponent<GUI_NinePath_Button>().onClick += clickDeleteProfile;
		notificationWindow.FindChild("CancelButton").GetComponent<GUI_NinePath_Button>().onClick += clickCancelButton;

		base.Start();
	}
	
	#endregion
	
	#region public methods

	public override void Show(bool withAnimate) {
		showWithAnimate = withAnimate;
		// Data is loaded before base.Show and the buttons are rebuilt after it;
		// updateProfilesButtons needs profiles_ to be filled.
		updateProfilesData();
		base.Show(showWithAnimate);
		updateProfilesButtons();

		BackButton.instance.Subscribe(HideDialog);
	}

	private void OnEnable() {
		ProfilesManager.profilesListUpdatedEvent += onDocumentsChanged;
	}

	private void OnDisable() {
		ProfilesManager.profilesListUpdatedEvent -= onDocumentsChanged;
	}
	
	public void HideDialog() {
		Hide(true);
		// Removing before adding keeps onMenuClose attached only once, however often the dialog is
		// hidden.
		onClosed -= onMenuClose;
		onClosed += onMenuClose;
		
		BackButton.instance.Unsubscribe();
	}
	
	private void onMenuClose() {
		if (GUI_MainMapController.instance.isMainScreen) GUI_MainMapController.instance.ChangeSocialGUIPosition(false, true);
	}
	
	private void updateProfilesData() {
		profiles_ = StatisticsController.instance.profilesList();
	}
	
	private void asynthHide() {
	}
	
	private void onDocumentsChanged() {
		// Changes that arrive while the window is hidden are picked up by the next Show, which
		// reloads the list anyway.
		if (isShown) {
			updateProfilesData();
			updateProfilesButtons();
		}
	}
	
	void updateProfilesButtons() {
		scrollList.ClearList(true);
		
		int count = ProfilesCount();
		for (int i = 0; i < count; ++i) {
			GUI_ProfileButton profileButton = GUI_ProfileButton.CreateNewButton();
			ValrorioProfile profile = profiles_[i];
			// The button's name is set to the profile name, which clickOpenProfile and
			// clickShowDeleteNotification read back from the button hierarchy.
			profileButton.name = profile.profileName;
			
			// if profile is downloaded then add it otherwise insert progress bar
			if (profile.downloaded) {
				profileButton.SetType(ProfileButtonType.ProfileButton);
				profileButton.SetProfileButtonData(getProfileSouls(profile), profile.totalStars, getProfileLastLaunchDate(profile));
				// Actions are bound by method name, so renaming the click methods breaks these
				// buttons.
				profileButton.SetButtonAction(this, "clickOpenProfile");

				profileButton.SetDeleteAction(this, "clickShowDeleteNotification");
			} else {
				profileButton.SetType(ProfileButtonType.ProfileDownloadingButton);
			}
			
			scrollList.AddItem(profileButton.gameObject);
		}
		
		// add new button and empty space
		int emptyButtonsCount = 0;
		// Pads the list up to three entries with new-profile buttons, then offers one while under
		// ten profiles. For example, 0 profiles gives 3, 2 gives 1, 5 gives 1 and 10 gives 0.
		if (count < DEFAULT_PROFILE_COUNT) {
			emptyButtonsCount = DEFAULT_PROFILE_COUNT - count;
		} else if (count < MAX_PROFILE_COUNT) {
			emptyButtonsCount = 1;
		}
		
		for (int i = 0; i < emptyButtonsCount; ++i) {
			GUI_ProfileButton profileButton = GUI_ProfileButton.CreateNewButton();
			profileButton.SetType(ProfileButtonType.NewProfileButton);
			profileButton.SetButtonAction(this, "clickNewProfile");
			
			scrollList.AddItem(profileButton.gameObject);
		}

		// Only the profile count is used here, so scrolling turns on from three profiles, whatever
		// number of new buttons follows.
		scrollList.touchScroll = count > 2;
	}
	
	public static Window_Profiles Create() {
		// The as cast yields null if the loaded window is not a Window_Profiles.
		return Window.Create("GUI/Dialogs/Menu_Profiles") as Window_Profiles;
	}


	private void ShowNotification() {
		notificationWindow.gameObject.SetActive(true);
		BackButton.instance.Subscribe(HideNotification);
	}

	private void HideNotification() {
		BackButton.instance.Unsubscribe();
		notificationWindow.gameObject.SetActive(false);
	}
	
	#region button actions
	
	void clickOpenProfile(UIButton btn) {
		string profileName = btn.transform.parent.name;
		// Selecting another profile reloads the main menu under it; picking the current one just
		// returns to the map.
		if (profileName != currentProfileName()) {
			ChangeProfile(profileName);

			TheGame.LoadLevel("MainMenu");
		} else {
			GUI_MainScene.instance.ActivateMapScreen();
		}

		Hide(true);
	}
	
	void clickNewProfile() {
		ChangeProfile(CreateNewProfile());
		TheGame.LoadLevel("MainMenu");

		Hide(true);
	}

	void clickShowDeleteNotification(UIButton btn) {
		// The delete button sits one level deeper than the open button, so the profile name is two
		// parents up.
		deletedProfileName = btn.transform.parent.parent.name;
		ShowNotification();
	}

	void clickDeleteProfile() {
		DeleteProfile(deletedProfileName);
		updateProfilesButtons();

		HideNotification();
	}

	void clickCancelButton() {
		HideNotification();
	}
	
	#endregion
	
	public int ProfilesCount() {
		return profiles_.Count;
	}
	
	public static string getProfileLastLaunchDate(ValrorioProfile profile) {
		// The d format gives the current culture's short date pattern.
		return new DateTime(profile.lastLaunchTimeMs).ToString(@"d");
	}
	
	public static int getProfileSouls(ValrorioProfile profile) {
		int souls = 0;
		// TryGetValue sets souls to 0 when the profile has no SoulGain counter.
		profile.counters.TryGetValue("SoulGain", out souls);

		return souls;
	}

	
	public void ChangeProfile(string profileName) {
		StatisticsController.instance.selectProfile(profileName);
	}
	
	public string CreateNewProfile() {
		ValrorioProfile profile = ProfilesManager.createNewProfile();
		updateProfilesData();
		return profile.profileName;
	}

	public void DeleteProfile(string profileName) {
		ProfilesManager.removeProfile(profileName);
		
		// delete profile from profile list
		int count = profiles_.Count;
		for (int i = 0; i < count; ++i) {
			if (profiles_[i].profileName == profileName) {
				profiles_.RemoveAt(i);
				break;
			}
		}
		updateProfilesButtons();	
	}
	
	public ValrorioProfile getProfileByName(string profileName) {
		return profiles_.Find(x => x.profileName == profileName);
	}
	
	public string currentProfileName() {
		return StatisticsController.instance.currentProfileName;
	}
	
	
	void OnApplicationPause(bool pauseStatus) {
		// Runs when the app resumes, not when it pauses; it closes the window and restores the
		// social GUI position.
		if (!pauseStatus && isShown) {
			Hide(true);
			GUI_MainMapController.instance.ChangeSocialGUIPosition(false, true);
		}
	}
	#endregion

	#endregion
}
