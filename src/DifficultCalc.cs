/*
 * Scores how much of the player's unlocked arsenal is backed by invested skills. For each
 * skill-tree chapter it computes the share of maximum skill levels bought on opened pages. It then
 * sums those shares for each recorded tower or ability tied to that chapter, plus a flat share
 * from the ninth chapter. The value is recomputed from SkillTreeController and
 * StatisticsController on every read.
 */
using UnityEngine;
using System.Collections.Generic;
using TDSkillTree;

public static class DifficultCalc {

	/// <summary>
	/// Nothing is cached: each get walks the whole skill tree again.
	/// </summary>
	public static float currentDiffValue
	{
		get{ return updateDiffValue(); }
	}

	static float currentDiffValue_ = 0;
	
	private static float updateDiffValue()
	{
		// One ratio per chapter; a chapter with no pages keeps 0.
		float[] ChapterCoefs = new float[SkillTreeController.instance.bookData.chapters.Count];
		int opened = SkillTreeController.instance.lastUnlocked; // so opened + 1 is actualy count
		Book bookLvl = SkillTreeController.instance.bookData;

		float typeSkillMax = 0;
		float typeSkillCurrent = 0;


		for(int i=0; i<bookLvl.chapters.Count;++i)
		{
			Chapter chapterOpen = bookLvl.chapters[i];
			typeSkillMax = 0;
			typeSkillCurrent = 0;
			for (int j = 0; j < chapterOpen.pages.Count; ++j) {
				
				// lastUnlocked is compared with the page index in every chapter, so with
				// lastUnlocked 2, pages 0 to 2 of each chapter count.
				if(j > opened)
					continue;
				Page page = chapterOpen.pages[j];
				for (int p=0; p < page.rows.Count; ++p) {
					
					List<Symbol> rows = page.rows[p];
					for (int r=0; r<rows.Count; ++r) {			
						
						// Empty slots in a row are skipped.
						if(rows[r] != null){
							Skill skill = SkillTreeController.instance.getSkill(rows[r].name);

							typeSkillMax += skill.maxLevel;
							typeSkillCurrent += SkillTreeController.instance.getSkillLevel(skill.ident);
							
						}					
					}			
				}
				// Rewritten after each opened page, so the last one keeps the running total; 6 of
				// 12 levels gives 0.5. A chapter whose opened skills have no levels scores
				// zero.
				ChapterCoefs[i] = typeSkillMax > 0 ? (typeSkillCurrent * 1.0f) / typeSkillMax : 0f;
			}		
		}


	
		//ЗЕМЛЯ
		float difficultCalc = 0;
		string[] allTowers = StatisticsController.instance.getValuesFromList(StatisticsController.Lists.Towers);
		string[] allAbilities = StatisticsController.instance.getValuesFromList(StatisticsController.Lists.Abilities);
		
		// Each listed name adds its chapter's ratio once if the name is in the statistics list.
		// For example, GunTower_lvl1 and SniperTower_lvl1 both recorded, with chapter 0 at 0.5,
		// add 1.0. Indexes 0 to 8 require at least nine chapters, otherwise an
		// IndexOutOfRangeException is thrown.
		difficultCalc =  checkValueInList(allTowers, "GunTower_lvl1") * ChapterCoefs[0] +
			checkValueInList(allTowers, "GrenadierTower_lvl1") * ChapterCoefs[0] +
				checkValueInList(allTowers, "SniperTower_lvl1") * ChapterCoefs[0] +
				checkValueInList(allTowers, "SpamerTower_lvl1") * ChapterCoefs[0] +
				checkValueInList(allTowers, "UnitsTower_lvl1") * ChapterCoefs[1] +
				checkValueInList(allTowers, "BansheeTower_lvl1") * ChapterCoefs[1] +
				checkValueInList(allTowers, "ArchersTower_lvl1") * ChapterCoefs[1] +
				checkValueInList(allTowers, "KnightsTower_lvl1") * ChapterCoefs[1] +
				checkValueInList(allTowers, "MortarTower_lvl1") * ChapterCoefs[2] +
				checkValueInList(allTowers, "ArtilleryTower_lvl1") * ChapterCoefs[2] +
				checkValueInList(allTowers, "LightningTower_lvl1") * ChapterCoefs[2] +
				checkValueInList(allTowers, "NapalmTower_lvl1") * ChapterCoefs[2] +			
				checkValueInList(allTowers, "MagicTower_lvl1") * ChapterCoefs[3] +
				checkValueInList(allTowers, "FireMageTower_lvl1") * ChapterCoefs[3] +
				checkValueInList(allTowers, "IceMageTower_lvl1") * ChapterCoefs[3] +
				checkValueInList(allTowers, "PoisonMageTower_lvl1") * ChapterCoefs[3] +
				checkValueInList(allTowers, "SlowTower_lvl1") * ChapterCoefs[4] +
				checkValueInList(allTowers, "CorruptionTower_lvl1") * ChapterCoefs[4] +
				checkValueInList(allTowers, "DemonessaTower_lvl1") * ChapterCoefs[4] +
				checkValueInList(allTowers, "ShapeshifterTower_lvl1") * ChapterCoefs[4] +
				checkValueInList(allAbilities, "Lightning") * ChapterCoefs[5] +
				checkValueInList(allAbilities, "Teleport") * ChapterCoefs[6] +
				checkValueInList(allAbilities, "Hellboy") * ChapterCoefs[7] +
				ChapterCoefs[8]; //just a bonus for passing level, future necro-tower unlock points
		
		return difficultCalc;
		

	}

	/// <summary>
	/// The match is exact and case-sensitive; a name appearing several times still counts 1, and a
	/// null array makes Array.Exists throw.
	/// </summary>
	static float checkValueInList(string[] towers, string towerName)
	{
		bool a = System.Array.Exists(towers, (string obj) => { return obj == towerName; });
		return a ? 1 : 0;
	}
}
