/*
 * Two leaderboard window subclasses connect the base window to the shared platform game service,
 * one for Game Center and one for Google Play. Each reports availability from that service. Login
 * subscribes to the authentication event and then calls Authenticate; when the event fires, the
 * handler unsubscribes and opens levelName. The Google Play variant also wires an invite button
 * and handles failed authentication.
 */
using UnityEngine;
using System;


/// <summary>
/// Gamecenter
/// </summary>
public class GUI_LeadersWindow_Gamecenter : GUI_LeadersWindow 
{
	protected override void CheckConnection(Action<bool> onResult)
	{
		Debug.Log ("CheckGC");
		onResult(TheGame.gameService.IsAvaliable);
	}

	protected override void Login()
	{
		// Subscribing before Authenticate means a callback raised during the call itself is not
		// missed.
		TheGame.gameService.onAuthenticate += onLogin;
		TheGame.gameService.Authenticate ();
	}

	void onLogin ()
	{
		// Unsubscribing first stops a later authentication from reopening this window.
		TheGame.gameService.onAuthenticate -= onLogin;
		Open (levelName);
	}

	protected override LeaderboardAggregator.Network GetLeadersNetwork ()
	{
		return LeaderboardAggregator.Network.GameCenter;
	}
}

/// <summary>
/// Google Play
/// </summary>
public class GUI_LeadersWindow_Googleplay : GUI_LeadersWindow 
{
	protected override void Start()
	{
		base.Start ();
		tableGO.transform.FindChild (("InviteFriends")).GetComponent<GUI_NinePath_Button> ().onClick += clickInvite;
	}

	void clickInvite()
	{
		TheGame.gameService.InviteFriends ();
	}

	protected override void CheckConnection(Action<bool> onResult)
	{
		Debug.Log ("CheckGC");
		onResult(TheGame.gameService.IsAvaliable);
	}

	protected override void Login()
	{
		TheGame.gameService.onAuthenticate += onLogin;
		TheGame.gameService.onAuthenticateFailed += onLoginFailed;
		TheGame.gameService.Authenticate ();
	}

	void onLogin ()
	{
		TheGame.gameService.onAuthenticate -= onLogin;
		TheGame.gameService.onAuthenticateFailed -= onLoginFailed;
		Open (levelName);
	}

	void onLoginFailed()
	{
		// Both handlers are removed on either outcome, so a retried Login never subscribes twice.
		TheGame.gameService.onAuthenticate -= onLogin;
		TheGame.gameService.onAuthenticateFailed -= onLoginFailed;

		// Only a Close button is offered, and the leaderboard is not opened after a failure.
		Dialog_Message errorMessage = Dialog_Message.OpenNewDialog("[Message/Android/Title]", 
		                                                           "[Message/Android/PlayGameError]", 
		                                                           Dialog_Message.ButtonMode.Close);
	}

	protected override LeaderboardAggregator.Network GetLeadersNetwork ()
	{
		return LeaderboardAggregator.Network.GameService;
	}
}
