/*
 * Victory window that reveals stars as awards are counted, wires its buttons once the total is
 * shown, and posts results to leaderboards and Facebook. The base counter calls executeCounter per
 * award, and star awards advance currentStar. setTotal attaches the navigation handlers after half
 * a second and, when online, slides the Facebook post button into view. In Softcore mode
 * PostLeaders tries the Facebook leaderboard first, then the game service, and writes either the
 * player's rank or just the star count to leaderLabel. CreateScreenshot renders the GUI camera to
 * a PNG and posts it, changing camera and overlay state only for the capture.
 */
using System.Collections;

using UnityEngine;

public class Menu_Victory : WindowWithCounter
{
	public GUI_Star[] stars;
	
	#region leaderbord
	public HintParser leaderLabel;	
	public GameObject twistingSouls;
	#endregion 
	
	private int currentStar;
	private GameObject banner;
	private GameObject fbButton;
	private Vector3 FBButtonInitPosition = Vector3.zero;
	
	
	/// <summary>
	/// Looked up by child name on first use and cached.
	/// </summary>
	private GameObject Banner
	{
		get{
			if( banner == null ){
				banner = transform.FindChild("Banner").gameObject;
			}
			return banner;
		}
	}
	
	private GameObject FBButton
	{
		get{
			if( fbButton == null ){
				fbButton = transform.FindChild("FBPostButton").gameObject;
			}
			return fbButton;
		}
		
	}
	
	
	
	protected override void Start ()
	{
		base.Start ();
		
		AudioManager.instance.playSound("uiSFX/uiWinWindowOpen", gameObject, false, true, default(Vector3));
		
		GUI_LeaderboardDialog.instance.CreateDialog();
		
		Vector3 pos = GUI_LeaderboardDialog.instance.transform.position;
		// Keeps x and z, sets y to 900.
		GUI_LeaderboardDialog.instance.transform.position = new Vector3(pos.x, 900, pos.z);
	}
		
	protected override void executeCounter(int awardNumb){
		// Only awards whose key contains "Stars" reveal a star; the base counter runs for every
		// award.
		if(getKVPbyId(currentAwards, awardNumb).Key.Contains("Stars"))
			showNextStar();
		
		base.executeCounter(awardNumb);
	}

	private void showNextStar(){
		// currentStar counts revealed stars, so the first star award shows stars[0]; the stars
		// array needs an entry for each star award.
		currentStar++;
		stars[currentStar-1].show(0.5f, isAnimate);
		stars[currentStar-1].onCompleteAnim += starCompleteAnim;
	}
	
	private void starCompleteAnim(){
		if(isAnimate)
			AudioManager.instance.playSound("uiSFX/uiStarAppearance", gameObject, false, true, default(Vector3));
	}

	protected override void stopAnimation(){
		// Stops only the star most recently revealed, and only if one has been.
		if(currentStar>0)
			stars[currentStar-1].stopAnimate();
		base.stopAnimation();
	}

	protected override void setTotal(){
		base.setTotal();

		// Handlers are attached after a delay; see setButtonActions.
		StartCoroutine(setButtonActions());
		
		InternetChecker checker = new InternetChecker(TheGame.httpClient);
		checker.CheckConnection((bool answer)=>{
			// The connection result is handled through HomeThreadHelper before any scene object is
			// touched.
			HomeThreadHelper.execute((obj)=>{
				if (answer) {
					// The resting position is recorded before any move so changeFBButtonVisible
					// can offset from it.
					FBButtonInitPosition = FBButton.transform.position;
					// A logged-in user sees the button only if the server confirms the session; a
					// logged-out user always sees it.
					if(VALRORIOSocial.isLogin()){
						VALRORIOSocial.checkSessionValidityOnServer((bool result) => {
							changeFBButtonVisible (result);
						}, true);
					}
					else{
						changeFBButtonVisible(true);
					}
				}
			});
		});
	}
	
	private IEnumerator setButtonActions(){
		// Until these 0.5 seconds pass, the three buttons have no handlers.
		yield return new WaitForSeconds(0.5f);
		transform.FindChild("RestartButton").GetComponent<GUI_NinePath_Button>().onClick += Restart;
		transform.FindChild("NextButton").GetComponent<GUI_NinePath_Button>().onClick += Next;
		transform.FindChild("LeadersButton").GetComponent<GUI_NinePath_Button>().onClick += GUI_InGame.instance.showLeaders;		
	}
	
	private void Next() {
		// Ignored while the counter animation is running.
		if(isAnimate){
			return;
		}

		TheGame.instance.QuitLevel(false);
	}
	
	protected void Restart() {
		if(isAnimate){
			return;
		}
		TheGame.instance.RestartLevel(false);
	}
	
	public void CreateScreenshot(){
		// Removing itself first means each reauthorization leaves at most one subscription, so a
		// later reauthorization calls back once; when publishing isn't allowed it re-subscribes
		// and starts a login.
		VALRORIOSocial.onReauthorization -= CreateScreenshot;
		if(VALRORIOSocial.isPublish()){
			StartCoroutine(CreateScreenshotAndPostCoroutine());
		}
		else{
			VALRORIOSocial.onReauthorization += CreateScreenshot;
			VALRORIOSocial.login(true, true);
		}
	}
	
	private IEnumerator CreateScreenshotAndPostCoroutine(){
		Camera guiCam = GameObject.FindGameObjectWithTag("GUICamera").camera;
		
		string ogPostText_Key = "[Facebook/MissionComleteTitle]";
		
		// Modes 2, 3 and 4 pick their own title keys; the Hardcore check comes last, so it
		// overrides them.
		if (GameSettings.modeSettings.modeId == 2) 
			ogPostText_Key = "[Facebook/MissionComleteTitle_Chaos]";
		if (GameSettings.modeSettings.modeId == 3) 
			ogPostText_Key = "[Facebook/MissionComleteTitle_Hell]";
		if (GameSettings.modeSettings.modeId == 4) 
			ogPostText_Key = "[Facebook/MissionComleteTitle_Inferno]";
		if (GameSettings.modeSettings.modeType == "Hardcore")
			ogPostText_Key = "[Facebook/MissionComleteTitle_Challenge]";
		
		// The level's own FBTitle string is inserted into the localized title format.
		string ogPostText = string.Format(TheGame.localization.getLocalizedString(ogPostText_Key),
								   TheGame.localization.getLocalizedString("["+ Application.loadedLevelName + "/FBTitle]"));
		
		VALRORIOSocial.onImagePosted += ImagePosted;
		
		// Camera state is saved so it can be restored after the capture.
		int tempCullingMask = guiCam.cullingMask;
		float tempDepth = guiCam.depth;
		changeFBButtonEnabled(false);
		
		// The camera and overlay changes below wait until the current frame has finished
		// rendering.
		yield return new WaitForEndOfFrame();
		
		// A mask of -1 renders every layer; the fader is hidden, the banner shown and the post
		// button hidden only for the shot.
		guiCam.cullingMask = -1;
		guiCam.depth = -1;
		GUI_InGame.instance.fader.gameObject.SetActive(false);
		if(Banner) Banner.SetActive(true);
		FBButton.SetActive(false);
		Fader.instance.renderer.enabled = false;
		
		// Captured at 1024x768 and also written to persistentDataPath as ScreenForFB.png.
		Texture2D tex = Utils.CreateScreenshot(guiCam, 1, 1024, 768, "ScreenForFB");
		string imagePath = Application.persistentDataPath + "/ScreenForFB.png";
		System.IO.File.WriteAllBytes(imagePath, tex.EncodeToPNG());

		VALRORIOSocial.FacebookPostImage(tex, imagePath, ogPostText);
		
		Object.DestroyImmediate(tex);
		
		// Restores everything changed for the capture.
		guiCam.cullingMask = tempCullingMask;
		guiCam.depth = tempDepth;
		GUI_InGame.instance.fader.gameObject.SetActive(true);
		if(Banner) Banner.SetActive(false);
		FBButton.SetActive(true);
		Fader.instance.renderer.enabled = true;
	}

	private void ImagePosted(bool result){
		// One-shot handler: success slides the button back, failure re-enables it for another
		// attempt.
		VALRORIOSocial.onImagePosted -= ImagePosted;
		
		if(result)
			changeFBButtonVisible(false);
		else
			changeFBButtonEnabled(true);
	}
	
	private void changeFBButtonVisible(bool isVisible){
		// Does nothing if the button is inactive; visible puts it 60 units further along z from
		// the recorded position, hidden returns it there, over 0.5 seconds.
		if (FBButton.gameObject.activeSelf) {
			iTween.MoveTo(FBButton, iTween.Hash("position", isVisible ? new Vector3(FBButtonInitPosition.x, 
			                                                        FBButtonInitPosition.y, 
				                                                    FBButtonInitPosition.z + 60.0f) : FBButtonInitPosition,
			              "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
				
		
	}
	}
	
	private void changeFBButtonEnabled(bool isEnable){
		fbButton.transform.FindChild("Icon").GetComponent<UIButton>().controlIsEnabled = isEnable;
	}
	
	public override void PostLeaders (int starCount)
	{
		base.PostLeaders (starCount);
		// Beyond the base post, only Softcore mode posts here; offline it just shows the star
		// count.
		if(GameSettings.modeSettings.modeType == "Softcore"){
			
			InternetChecker checker = new InternetChecker(TheGame.httpClient);
			checker.CheckConnection((bool answer)=>{
				HomeThreadHelper.execute((obj)=>{
					if (answer) {
						PostLeadersFB(starCount);
					}
					else {
						ShowStars(starCount);
					}
				});
			});
		}
	}
	
	private void PostLeadersFB(int starsCount){
		
		// On a Facebook connection with friends, the score is set, scores are read back to show
		// the rank, and then the game service gets the score with isGetFB true.
		VALRORIOSocial.checkFBConnectionWithFriends((result)=>{
			if(result){
				ILeaderboardModel leaderModel = TheGame.leaderboard.getLeaderboard(LeaderboardAggregator.Network.Facebook);
				leaderModel.setScoreForLevel(
					TheGame.instance.objectsLibrary.GetLevelIndexByName(Application.loadedLevelName),
					starsCount,
					true, 
					(string obj)=>{
						leaderModel.requestScoreForLevel(TheGame.instance.objectsLibrary.GetLevelIndexByName(Application.loadedLevelName),(arg1, arg2, arg3)=>{
							ShowRank(arg1, arg2.id, starsCount);
							PostLeadersGC(starsCount, true);							
						});
					});
			}
			else{
				PostLeadersGC(starsCount, false);
			}
		},
		false);
	}
	
	/// <summary>
	/// With isGetFB true the rank is already shown, so the game service score is posted but not
	/// read back; with neither service, only stars are shown.
	/// </summary>
	private void PostLeadersGC(int starsCount, bool isGetFB){
		if(TheGame.gameService.IsAvaliable){
			ILeaderboardModel leaderModel = TheGame.leaderboard.getLeaderboard(TheGame.gameService.GetLeaderboardNetwork());
			leaderModel.setScoreForLevel(
				TheGame.instance.objectsLibrary.GetLevelIndexByName(Application.loadedLevelName),
				starsCount,
				true, 
				(string obj)=>{
					if(!isGetFB)
						leaderModel.requestScoreForLevel(TheGame.instance.objectsLibrary.GetLevelIndexByName(Application.loadedLevelName),(arg1, arg2, arg3)=>{
							ShowRank(arg1, arg2.id, starsCount);
						});
				});
		}
		else if(!isGetFB)
			ShowStars(starsCount);
	}
	
	private void ShowRank(System.Collections.Generic.List<FriendScore> friends, string myId, int starsCount){
		// Rank is the player's 1-based position in friends, defaulting to 1 when absent; third in
		// the list gives 3.
		int idx = 1;
		for (int i=0; i<friends.Count; i++) {
			if(friends[i].friend.id == myId)
			{
				idx = i+1;
				break;
			}
		}
		// The star count is shown out of a fixed 15.
		leaderLabel.setString(string.Format(TheGame.localization.getLocalizedString("[Leaderboard/MyRank]"), idx, starsCount + "/15"));
		twistingSouls.SetActive(false);
	}
	
	private void ShowStars(int starsCount){
		leaderLabel.setString(string.Format(TheGame.localization.getLocalizedString("[Leaderboard/MyRank/Stars]"), starsCount + "/15"));
		twistingSouls.SetActive(false);
	}
}
