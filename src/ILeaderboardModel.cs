using System;
using System.Collections.Generic;

/// <summary>
/// A leaderboard as the screens use it: friends joined with their scores.
/// </summary>
public interface ILeaderboardModel
{
	void setScoreForLevel(int level, int score, bool isUpdate, Action<string> callback);
	void requestLeaders(Action<List<LevelLeader>> callback);
	void requestScoreForAllLevels(Action<List<FriendScore>, Friend, int> callback);
	void requestScoreForLevel(int level, Action<List<FriendScore>, Friend, int> callback);
}
