/*
 * Wraps the AGS client calls as an IGameService. Authenticate starts the client and relays its
 * ready or not-ready events to onAuthenticate or onAuthenticateFailed. The show methods
 * authenticate first when the service is not ready.
 */
using System;
using UnityEngine;


public class GameCircles : IGameService
{
	private const string URLToShare = @"http://evildefenders.example";

	public Action onAuthenticate
	{
		get;
		set;
	}
	
	public Action onAuthenticateFailed
	{
		get;
		set;
	}
	
	public Action onSignOut
	{
		get;
		set;
	}

	public void Init()
	{
		Authenticate(true);
	}

	public bool IsAvaliable
	{
		// False until the service is ready, so the overlay methods below authenticate first instead of
		// showing.
		get { return AGSClient.IsServiceReady(); }
	}

	public void Authenticate()
	{
		Authenticate(false);
	}


	public void Authenticate(bool isSilent)
	{
		// Removing before adding keeps exactly one subscription per handler, however often
		// Authenticate runs.
		AGSClient.ServiceReadyEvent -= AGSClient_ServiceReadyEvent;
		AGSClient.ServiceReadyEvent += AGSClient_ServiceReadyEvent;
		
		AGSClient.ServiceNotReadyEvent -= AGSClient_ServiceNotReadyEvent;
		AGSClient.ServiceNotReadyEvent += AGSClient_ServiceNotReadyEvent;

		AGSClient.Init(true, true, false);		
	}

	private void AGSClient_ServiceReadyEvent()
	{
		Debug.Log("Play service is authenticate");
		// Marks the connection in statistics before callers react.
		StatisticsController.instance.isGameCenterConnected = true;
		if (onAuthenticate != null){ onAuthenticate(); }
	}

	private void AGSClient_ServiceNotReadyEvent(string obj)
	{
		Debug.Log("Play service authenticate is failed: " + obj);
		if (onAuthenticateFailed != null){ onAuthenticateFailed(); }
	}
	
	public void SignOut()
	{
	}
	
	public void ReportAchievement(string achieveId, float percent)
	{
		// Below 100 nothing is sent; at or above 100, progress is reported as 100.
		if(percent >= 100)
			AGSAchievementsClient.UpdateAchievementProgress(achieveId, 100, 0);
	}
	
	public void ReportAchievement(string achieveId, int achieveValue, int totalValue)
	{
		// 3 of 4 reports 75; reaching or passing the total, including 0 of 0, reports 100.
		if(achieveValue < totalValue)
		{
			float percent = ((float)achieveValue / (float)totalValue) * 100;
			Debug.Log(string.Format("Report achieve {0}: {1}%",achieveId, percent.ToString()));
			AGSAchievementsClient.UpdateAchievementProgress(achieveId, percent, 0);
		}
		else
		{
			AGSAchievementsClient.UpdateAchievementProgress(achieveId, 100, 0);
		}
	}
	
	public void ReportLeaderboard(string leaderboardId, int score)
	{
		AGSLeaderboardsClient.SubmitScore(leaderboardId, score, 0);
	}
	
	public void ShowAchievements()
	{
		if (!IsAvaliable){
			// This branch only authenticates; the overlay is not opened afterwards.
			Authenticate();
		} else {
			AGSAchievementsClient.ShowAchievementsOverlay();
		}
	}
	
	public void ShowLeaderboard()
	{
		// Dropping its own subscription first leaves at most one pending call. That call reruns
		// this method after the ready event and then shows the overlay.
		onAuthenticate -= ShowLeaderboard;
		
		if (!IsAvaliable){
			onAuthenticate += ShowLeaderboard;
			Authenticate();
		} else {
			AGSLeaderboardsClient.ShowLeaderboardsOverlay();
		}		
	}

	public void InviteFriends()
	{

	}

	public LeaderboardAggregator.Network GetLeaderboardNetwork()
	{
		return LeaderboardAggregator.Network.GameCircles;
	}
}
