/*
 * GameCircles tab: the connection check is simply the game service's availability flag. Login
 * starts authentication; success reopens the window and failure shows a localized error dialog.
 * Either outcome removes both handlers, so later Login calls don't stack them.
 */
using UnityEngine;

public class GUI_LeadersWindow_GameCircles : GUI_LeadersWindow  
{

	protected override void Start() 
	{
		base.Start();
	}

	protected override void CheckConnection(System.Action<bool> onResult)
	{
		Debug.Log("CheckGC");
		onResult(TheGame.gameService.IsAvaliable);
	}
	
	protected override void Login()
	{
		TheGame.gameService.onAuthenticate += onLogin;
		TheGame.gameService.onAuthenticateFailed += onLoginFailed;
		TheGame.gameService.Authenticate();
	}

	private void onLogin()
	{
		TheGame.gameService.onAuthenticate -= onLogin;
		TheGame.gameService.onAuthenticateFailed -= onLoginFailed;
		Open(levelName);
	}
	
	private void onLoginFailed()
	{
		TheGame.gameService.onAuthenticate -= onLogin;
		TheGame.gameService.onAuthenticateFailed -= onLoginFailed;

		var dialog = Dialog_Message.OpenNewDialog("[Message/Android/Title]", "[Message/Android/GameCirclesError]", Dialog_Message.ButtonMode.Close);
	}

	protected override LeaderboardAggregator.Network GetLeadersNetwork()
	{
		return LeaderboardAggregator.Network.GameCircles;
	}
}
