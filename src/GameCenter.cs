/*
 * Implements IGameService as a set of calls that do nothing. IsAvaliable is always false,
 * authentication, sign-out, reporting and overlays have no effect, and the leaderboard network is
 * reported as GameCenter.
 */
using System;


public class GameCenter : IGameService
{
	private string idPrefix_ = string.Empty;
	private string idPrefix
	{
		get
		{
			// Read lazily from the build configuration, and read again while the cached value is
			// still empty.
			if (idPrefix_ == string.Empty) {
				idPrefix_ = TheGame.buildConfiguration.gcIdPrefix;
			}
			return idPrefix_;
		}
	}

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
		Authenticate();
	}

	public bool IsAvaliable
	{
		get { return false; }
	}

	public void Authenticate()
	{
	}

	void onAuthenticated()
	{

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
