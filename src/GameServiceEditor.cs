/*
 * An IGameService whose Authenticate, also run by Init, immediately and synchronously invokes
 * onAuthenticate. IsAvaliable stays false, the remaining calls do nothing, and it reports the
 * GameCenter leaderboard network.
 */
using UnityEngine;


public class GameServiceEditor : IGameService
{
	public System.Action onAuthenticate
	{
		get;
		set;
	}
	
	public System.Action onAuthenticateFailed
	{
		get;
		set;
	}
	
	public System.Action onSignOut
	{
		get;
		set;
	}
	
	public void Init()
	{
		Authenticate();
	}
	
	public bool IsAvaliable
	{
		get { return false; }
	}
	
	public void Authenticate()
	{
		// Handlers must be attached before Init to observe this call.
		if (onAuthenticate != null){ onAuthenticate(); }
	}
	
	public void SignOut()
	{
	}
	
	public void ReportAchievement(string achieveId, float percent)
	{
	}
	
	public void ReportAchievement(string achieveId, int achieveValue, int totalValue)
	{
	}
	
	public void ReportLeaderboard(string leaderboardId, int score)
	{
	}
	
	public void ShowAchievements()
	{
	}
	
	public void ShowLeaderboard()
	{
	}

	public void InviteFriends()
	{

	}

	public LeaderboardAggregator.Network GetLeaderboardNetwork()
	{
		return LeaderboardAggregator.Network.GameCenter;
	}
}
