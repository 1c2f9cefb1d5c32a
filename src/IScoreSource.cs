using System;
using System.Collections.Generic;

/// <summary>
/// Where a leaderboard's scores come from and go to.
/// </summary>
public interface IScoreSource
{
	void setScoreForLevel(int level, int score, bool isUpdate, Action<string> callback);
	void requestTopScoreForLevel(int level, IEnumerable<string> friendIds, Action<IEnumerable<PandaScore>> callback);
	void requestLeaders(IEnumerable<string> friendIds, Action<IEnumerable<LevelLeader>> callback);
}
