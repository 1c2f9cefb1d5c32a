/*
 * Facebook tab: the connection check includes friends, and Login either logs in or reauthorizes
 * friends depending on whether the session is valid on the server. After reauthorization the
 * window reopens itself, and Start adds the invite button.
 */
using UnityEngine;

public class GUI_LeadersWindow_Facebook : GUI_LeadersWindow {

	protected override void Start() 
	{
		base.Start();
		tableGO.transform.FindChild("InviteFriends").GetComponent<GUI_NinePath_Button>().onClick +=  clickInvite;
	}

	private void clickInvite() 
	{
		VALRORIOSocial.InviteFriends();
	}
	
	protected override void CheckConnection(System.Action<bool> onResult)
	{
		VALRORIOSocial.checkFBConnectionWithFriends(onResult, true);
	}

	protected override void Login()
	{
		// The handler removes itself on its first call, then Open reruns every check with the
		// stored level name.
		VALRORIOSocial.onReauthorization += onLogin;
		VALRORIOSocial.checkSessionValidityOnServer(result =>
		                                       {
			if (!result)
				VALRORIOSocial.login(true, true);
			else
				VALRORIOSocial.ReauthorizeFriends();
		}, true);
	}

	private void onLogin()
	{
		VALRORIOSocial.onReauthorization -= onLogin;
		Open(levelName);
	}

	protected override LeaderboardAggregator.Network GetLeadersNetwork()
	{
		return LeaderboardAggregator.Network.Facebook;
	}
}
