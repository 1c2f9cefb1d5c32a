using System;

/// <summary>
/// The platform's game service: sign-in, achievements and the friends invitation.
/// </summary>
public interface IGameService
{
	Action onAuthenticate {get; set;}
	Action onAuthenticateFailed {get; set;}

	bool IsAvaliable {get;}

	void Init();
	void Authenticate();
	void ReportAchievement(string achieveId, float percent);
	void ReportAchievement(string achieveId, int achieveValue, int totalValue);
	void ShowAchievements();
	void InviteFriends();
	LeaderboardAggregator.Network GetLeaderboardNetwork();
}
