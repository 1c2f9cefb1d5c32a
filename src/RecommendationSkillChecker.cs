/*
 * Works out which skills are recommended for the player's last opened level and whether a skill or
 * a chapter still holds one to learn. A per-level table of skill ids is loaded once. The list for
 * the current level is rebuilt whenever the last opened level id changes.
 */
using System;
using System.Collections.Generic;

public static class RecommendationSkillChecker
{
	const string RecommendSkillsPath = "Skilltree/RecommendSkills";
	static Dictionary<string, string[]> recommendSkillsDictionary_;
	static Dictionary<string, string[]> recommendSkillsDictionary
	{
		get
		{
			// Loaded on first access and then kept; it maps a level id to the skill ids
			// recommended for that level.
			if (recommendSkillsDictionary_ == null)
			{
				recommendSkillsDictionary_= ResourcesJSonDeserializer.ReadJSonFromFile<Dictionary<string, string[]>>(RecommendSkillsPath);
			}
			return recommendSkillsDictionary_;
		}
	}
	
	static List<string> recommendSkills_;
	static List<string> recommendSkills
	{
		get
		{			
			string lastOpenLevel_ = StatisticsController.instance.GetLastOpenedLevelId();
			// An empty level id, or a level missing from the table, yields an empty list.
			if (recommendSkills_ == null || lastOpenLevel != lastOpenLevel_)
			{
				lastOpenLevel = lastOpenLevel_;
				recommendSkills_ = new List<string>();
				if (!string.IsNullOrEmpty(lastOpenLevel))
				{
					string[] skillsForLevel;
					recommendSkillsDictionary.TryGetValue(lastOpenLevel, out skillsForLevel);
					if (skillsForLevel != null)
					{
						for( int i = 0; i < skillsForLevel.Length; ++i)
						{
							recommendSkills.Add(skillsForLevel[i]);
						}
					}
				}
			}
			return recommendSkills_;
		}
	}

	static string lastOpenLevel = string.Empty;
	
	public static bool checkSkill(string skillId) 
	{
		// A recommended skill at level 0 gives 1 - 0 = 1 and returns true, and at level 1 it gives
		// 0 and returns false; a skill that is not recommended gives 0 or less.
		int diff = (recommendSkills.Contains(skillId) ? 1 : 0)
						- SkillTreeController.instance.getSkillLevel(skillId);
		return diff > 0;
	}
	
	public static bool checkChapter(int chapterId) 
	{		
		bool result = false;
		// Stops at the first recommended, unlearned skill whose chapter index equals chapterId; an
		// empty list returns false.
		foreach (string skillId in recommendSkills)
		{
			TDSkillTree.Skill skill = SkillTreeController.instance.getSkill(skillId);
			if (RecommendationSkillChecker.checkSkill(skill.ident))
			{
				int skillChapterId = SkillTreeController.instance.bookData.chapters.IndexOf(
					SkillTreeController.instance.bookData.chapters[ 
                         SkillTreeController.instance.getChapterBySkill(skill) ]);
				result = skillChapterId == chapterId;
				if (result)
				{
					break;
				}
			}
		}
		return result;
	}
}
