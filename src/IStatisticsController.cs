using System;
using System.Collections.Generic;

/// <summary>
/// The part of the player's statistics that the skill tree and the services read and change.
/// </summary>
public interface IStatisticsController
{
	int Souls {get; set;}
	int TotalStars {get;}
	int inappsCount {get;}
	DateTime? lastVunglePlay {get; set;}
	Dictionary<string, int> skills {get;}

	int LevelsOpenCount();
	void addSkillLevel(string ident);
	void saveStorage();
}
