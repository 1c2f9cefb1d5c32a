/*
 * Plain data models that JsonFx fills from the skill-tree JSON: a book of chapters, pages, rows
 * and symbols that describes the layout, and a skill table whose price and value curves are
 * Function objects. Function.calculate evaluates a named formula for an integer level, so a
 * skill's cost and effect at any level come from short parameter arrays. The views also change
 * Symbol.locked at runtime, so the loaded objects carry UI state as well as configuration.
 */
using System.Collections.Generic;
using NCalc;
using UnityEngine;

namespace TDSkillTree
{
	/// <summary>
	/// Book model
	/// </summary>
	public class Book
	{
		/// <summary>
		/// Star totals that lastUnlocked checks in order, stopping at the first one the player has
		/// not reached.
		/// </summary>
		public List<int> tresholds = new List<int>();
		public List<Chapter> chapters = new List<Chapter>();
	}

	/// <summary>
	/// Chapter model
	/// </summary>
	public class Chapter
	{
		public string ident;
		public List<Page> pages = new List<Page>();
	}

	/// <summary>
	/// Page model
	/// </summary>
	public class Page
	{
		/// <summary>
		/// Each row lists symbols by column, and a null entry leaves that column empty. The views
		/// read rows[0] and rows[1] of every page.
		/// </summary>
		public List<List<Symbol>> rows = new List<List<Symbol>>(); 
	}

	/// <summary>
	/// Symbol model
	/// </summary>
	public class Symbol
	{
		/// <summary>
		/// Skill ident that getSkill looks up.
		/// </summary>
		public string name;
		/// <summary>
		/// Link tags; symbols in consecutive rows that share any tag, ignoring case, are drawn as
		/// connected.
		/// </summary>
		public string[] links;
		public string type;
		/// <summary>
		/// Starts locked. SkTRow and SkTSymbol overwrite it while populating, and connector frames
		/// read the result.
		/// </summary>
		public bool locked = true;
	}

	/// <summary>
	/// Skill's data model
	/// </summary>
	public class SkillsDatabase
	{
		public List<Skill> skills = new List<Skill>();
	}

	/// <summary>
	/// A two- or three-parameter curve selected by the function name; the constants below are the
	/// names calculate recognises.
	/// </summary>
	public class Function
	{
		public const string Parabola = "parabola";
		public const string Sqrt = "sqrt";
		public const string Hyperbola = "hyperbola";
		public const string Linear = "linear";
		public const string Galvovan = "galvovan";

		/// <summary>
		/// Name of function.
		/// Must be in the available function.
		/// </summary>
		public string function { get; set; }

		/// <summary>
		/// Skill's function's parameters
		/// </summary>
		public float[] parameters { get; set; }

		/// <summary>
		/// calculate value for argument X using choosen formula and internal parameters
		/// </summary>
		public float calculate(int x)
		{
			var value = 0f;
			// The parameter count picks the formula family: four formulas take two parameters and
			// galvovan takes three. An unknown name or any other count leaves the result at 0.
			if (parameters.Length == 2) {
				switch (function) {
				case Parabola:
					// a + b * x * x, e.g. [10, 2] at x = 3 gives 28.
					value = parameters[0] + parameters[1] * x * x;
					break;
				case Hyperbola:
					// At x = 0 the float division gives infinity, or NaN when the second parameter
					// is 0.
					value = parameters[0] + parameters[1] / x;
					break;
				case Linear:
					// e.g. [100, 50] at x = 2 gives 200.
					value = parameters[0] + parameters[1] * x;
					break;
				case Sqrt:
					// e.g. [0, 10] at x = 4 gives 20.
					value = parameters[0] + parameters[1] * Mathf.Sqrt(x);
					break;
				}
			} else if (parameters.Length == 3) {
				switch (function) {
				case Galvovan:
					// Level 0 has its own value. From level 1 the line starts at the second
					// parameter and steps by the third, e.g. [5, 100, 20] gives 5, 100, 120, 140
					// for levels 0 to 3. A negative x stays 0.
					if (x == 0) {
						value = parameters[0];
					} else if (x > 0) {
						value = parameters[1] + parameters[2] * (x - 1);
					}
					break;
				}
			}
			return value;
		}
	}

	/// <summary>
	/// Model of skill
	/// </summary>
	public class Skill
	{
        // Guntower
        public static readonly string GuntowerRadius = "guntower_radius";
        /// <summary>
        /// Ident constants for code that reads one particular skill's level or value through
        /// SkillTreeController. Because getSkill compares idents exactly, they must match the
        /// idents in the skills configuration.
        /// </summary>
        public static readonly string GuntowerDamage = "guntower_damage";
        public static readonly string GuntowerSpeed = "guntower_speed";
        public static readonly string GuntowerArmorignor = "guntower_armorignor";
        public static readonly string GuntowerCritchance = "guntower_critchance";
        public static readonly string GuntowerCritpower = "guntower_critpower";
        public static readonly string GuntowerSellprice = "guntower_sellprice";
        public static readonly string GuntowerBonusgrenadier = "guntower_bonusgrenadier";
        public static readonly string GuntowerBonusspammer = "guntower_bonusspammer";
        public static readonly string GuntowerBonussniper = "guntower_bonussniper";
        public static readonly string GuntowerGrenadierduration = "guntower_grenadierduration";

        // Unitstower
        public static readonly string UnitstowerHp = "unitstower_hp";
        public static readonly string UnitstowerArmor = "unitstower_armor";
        public static readonly string UnitstowerRegen = "unitstower_regen";
        public static readonly string UnitstowerDamage = "unitstower_damage";
        public static readonly string UnitstowerRespawn = "unitstower_respawn";
        public static readonly string UnitstowerArmorignor = "unitstower_armorignor";
        public static readonly string UnitstowerBuyprice = "unitstower_buyprice";
        public static readonly string UnitstowerBonusknights = "unitstower_bonusknights";
        public static readonly string UnitstowerBonusarchers = "unitstower_bonusarchers";
        public static readonly string UnitstowerBonusbanshee = "unitstower_bonusbanshee";

        // Mortartower
        public static readonly string MortartowerRadius = "mortartower_radius";
        public static readonly string MortartowerDamagepenalty = "mortartower_damagepenalty";
        public static readonly string MortartowerDamage = "mortartower_damage";
        public static readonly string MortartowerSpeed = "mortartower_speed";
        public static readonly string MortartowerBonusnapalm = "mortartower_bonusnapalm";
        public static readonly string MortartowerBonusartillery = "mortartower_bonusartillery";
        public static readonly string MortartowerBonuslightning = "mortartower_bonuslightning";
        public static readonly string MortartowerStun = "mortartower_stun";
        public static readonly string MortartowerStunduration = "mortartower_stunduration";

        // Magetower
        public static readonly string MagetowerArmorignor = "magetower_armorignor";
        public static readonly string MagetowerDamage = "magetower_damage";
        public static readonly string MagetowerRadius = "magetower_radius";
        public static readonly string MagetowerSpeed = "magetower_speed";
        public static readonly string MagetowerCritchance = "magetower_critchance";
        public static readonly string MagetowerBuyprice = "magetower_buyprice";
        public static readonly string MagetowerBonusice = "magetower_bonusice";
        public static readonly string MagetowerBonuspoison = "magetower_bonuspoison";
        public static readonly string MagetowerBonusfire = "magetower_bonusfire";
        public static readonly string MagetowerTeleportchance = "magetower_teleportchance";

        // Bufftower
        public static readonly string BufftowerRadius = "bufftower_radius";
        public static readonly string BufftowerSpeed = "bufftower_speed";
        public static readonly string BufftowerBuyprice = "bufftower_buyprice";
        public static readonly string BufftowerBonusdemonessa = "bufftower_bonusdemonessa";
        public static readonly string BufftowerBonuscorrupt = "bufftower_bonuscorrupt";
        public static readonly string BufftowerBonusshapeshifter = "bufftower_bonusshapeshifter";

        // Lightning
        public static readonly string LightningDamage = "lightning_damage";
        public static readonly string LightningCooldown = "lightning_cooldown";
        public static readonly string LightningDamagepenalty = "lightning_damagepenalty";
        public static readonly string LightningCritchance = "lightning_critchance";
        public static readonly string LightningCritpower = "lightning_critpower";
        public static readonly string LightningArmorreduce = "lightning_armorreduce";
        public static readonly string LightningStun = "lightning_stun";
        public static readonly string LightningStunduration = "lightning_stunduration";

        // Teleport
        public static readonly string TeleportCooldown = "teleport_cooldown";
        public static readonly string TeleportTime = "teleport_time";
        public static readonly string TeleportRange = "teleport_range";
        public static readonly string TeleportCount = "teleport_count";
        public static readonly string TeleportDamage = "teleport_damage";

        // Hellboy
        public static readonly string HellboyDamage = "hellboy_damage";
        public static readonly string HellboyTime = "hellboy_time";
        public static readonly string HellboyCooldown = "hellboy_cooldown";
        public static readonly string HellboySummondamage = "hellboy_summondamage";
        public static readonly string HellboyCritchance = "hellboy_critchance";
        public static readonly string HellboyCritpower = "hellboy_critpower";
        public static readonly string HellboyArmorignor = "hellboy_armorignor";
        public static readonly string HellboyGold = "hellboy_gold";
        
        // Player
        public static readonly string PlayerStartgold = "player_startgold";
        public static readonly string PlayerReward = "player_reward";
        public static readonly string PlayerWavetime = "player_wavetime";
        public static readonly string PlayerLandmarkprice = "player_landmarkprice";
        public static readonly string PlayerAdditionalHealth = "player_additionalhealth";

		/// <summary>
		/// Compared exactly, with case, against Symbol.name and the keys of the stored skill
		/// levels.
		/// </summary>
		public string ident;
		/// <summary>
		/// Highest purchasable level; at this level getSkillUpgradeCost returns 0 and purchaseSkill
		/// refuses.
		/// </summary>
		public int maxLevel;
		/// <summary>
		/// Evaluated at the current level, so price.calculate(0) is the cost of the first level.
		/// </summary>
		public Function price;
		/// <summary>
		/// Evaluated at the current level, where level 0 means the skill has not been bought.
		/// </summary>
		public Function value;

		public float getValueForLevel(int level)
		{
			return value.calculate(level);
		}

		public float getPriceForLevel(int level)
		{
			return price.calculate(level);
		}

		public float skillFirstValue {
			// The first parameter of the value curve, which equals the level-0 value for every
			// formula except hyperbola.
			get { return value.parameters[0]; }
		}
	}
}
