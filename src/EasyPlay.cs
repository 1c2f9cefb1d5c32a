/*
 * Keeps a persisted difficulty score that level results push up or down, and turns it into a
 * damage window and an enemy health multiplier. Awake loads the score, picks Easy, Normal or Hard
 * from where the score falls, and computes the multiplier from total skill spending and the game
 * mode. easyPlayDamage and easyPlayEnemyHealth apply those results only when the build
 * configuration enables them.
 */
using UnityEngine;

public class EasyPlay : MonoBehaviour
{
	public enum Mode
	{
		Easy,
		Normal,
		Hard
	}

	[System.Serializable]
	public class Range
	{
		public float min = 0;
		public float max = 0;

		/// <summary>
		/// Linear interpolation with no clamping: 0 gives min, 1 gives max, and 0.5 gives the
		/// midpoint.
		/// </summary>
		public float getByPercent(float percent)
		{
			return min + (max - min) * percent;
		}
	}

	private const string ResourcePath = "Settings/EasyPlay";

	public float topBorderPoints = 10;
	public float bottomBorderPoints = -10;
	public float normalPointsWidth = 6;

	public float win3Points = -3;
	public float win2Points = -2;
	public float win1Points = -1;
	public float failPoints = 2;
	public float hardcoreWinPoints = -2;
	public float hardcoreFailPoints = 0;
	public float restartPoints = 1;
	public float heartLostPoints = 0;

	public Range easyDamageRange;
	public Range hardDamageRange;

	public int easyPlay2Start = 10000;
	public int easyPlay2Stop = 50000;
	public float easyPlay2StartMultiplier = 0.1f;
	public int easyPlay2SoulsStep = 1000;
	public float easyPlay2MultiplierStep = 0.05f;

	private IGameMode gameMode_;
	private ILevelManager levelManager_;
	private float healthMultiplier_ = 1;

	public float healthMultiplier
	{
		get
		{
			return healthMultiplier_;
		}
	}

	public Mode mode
	{
		get
		{
			return mode_;
		}
	}

	public float points  
	{
		set
		{
			// Out-of-range values are clamped; for example, 9 plus failPoints 2 becomes 10. Only
			// an in-range value is also copied to the statistics storage.
			if (value > topBorderPoints) {
				points_ = topBorderPoints;
			}
			else if (value < bottomBorderPoints)
			{
				points_ = bottomBorderPoints;
			}
			else
			{
				points_ = value;

				StatisticsController.instance.easyPlayPoints = points;
			}
		}
		get
		{
			return points_;
		}
	}

	public float minDamage
	{
		get
		{
			return minDamage_;
		}
	}

	public float maxDamage
	{
		get
		{
			return maxDamage_;
		}
	}

	public static EasyPlay instance
	{
		get {
			// Created on first access from the Resources prefab. If the loaded object is not a
			// GameObject, the field stays null and the next access tries again.
			if (instance_ == null) {
				var easyPlayObject = Instantiate(Resources.Load(ResourcePath)) as GameObject;
				if (easyPlayObject != null)
				{
					easyPlayObject.name = "EasyPlay";
					instance_ = easyPlayObject.GetComponent<EasyPlay>();
				}
			}
			return instance_;
		}
	}

	float points_ = 0;
	Mode mode_ = Mode.Normal;

	float minDamage_;
	float maxDamage_;

	static EasyPlay instance_ = null;

	void calculateBasics()
	{
		float normalTop = normalPointsWidth / 2;
		float normalBottom = - normalTop;

		minDamage_ = 0;
		maxDamage_ = 1;
		mode_ = Mode.Normal;
		
		// With the defaults the normal band runs from -3 to 3; a score of -10 maps to
		// hardDamageRange.min, and a score near -3 approaches its max.
		if (bottomBorderPoints <= points_ && points_ < normalBottom) {
			float bottomPercent = (points_ - bottomBorderPoints) / (normalBottom - bottomBorderPoints);
			maxDamage_ = hardDamageRange.getByPercent(bottomPercent);
			mode_ = Mode.Hard;
		}
		else if (normalTop <= points_ && points_ <= topBorderPoints) {
			// For example, 6.5 gives (6.5 - 3) / 7 = 0.5, the middle of easyDamageRange.
			float topPercent = (points_ - normalTop) / (topBorderPoints - normalTop);
			minDamage_ = easyDamageRange.getByPercent(topPercent);
			mode_ = Mode.Easy;
		}
		calculateHealthMultiplier();
	}

	void calculateHealthMultiplier()
	{
		int skillsPrice = SkillTreeController.instance.getSkillsOverallPrice();
		if (skillsPrice >= easyPlay2Start) {
			if (skillsPrice > easyPlay2Stop) {
				skillsPrice = easyPlay2Stop;
			}

			// Steps are whole numbers: a price of 12500 gives 2 steps and 1 + 0.1 + 2 * 0.05 =
			// 1.2. Prices above easyPlay2Stop count as the stop value.
			int stepsCount = (skillsPrice - easyPlay2Start) / easyPlay2SoulsStep;
			healthMultiplier_ = 1 + easyPlay2StartMultiplier + stepsCount * easyPlay2MultiplierStep;
		} else {
			healthMultiplier_ = 1;
		}

		int currentLevel = levelManager_.currentLevelIndex;
		// The game mode multiplier stacks on top from its start level onward.
		if (gameMode_ != null && gameMode_.applyEnemyHealthMultiplierFromLevel <= currentLevel) {
			healthMultiplier_ *= gameMode_.enemyHealthMultiplier;
		}
	}

	// Use this for initialization
	protected void Awake ()
	{
		// Both references and the loaded score must be in place before calculateBasics, which
		// reads them.
		gameMode_ = TheGame.gameMode;
		levelManager_ = TheGame.instance;
		loadState();
		calculateBasics();
	}

	private void loadState()
	{
		points = StatisticsController.instance.easyPlayPoints;
	}

	private void saveState()
	{
		StatisticsController.instance.saveStorage();
	}

	public void levelFinished(int stars)
	{
		// Other star values, such as 0, leave the score unchanged.
		switch (stars) {
		case -1:
			points += failPoints;
			break;
		case 1:
			points += win1Points;
			break;
		case 2:
			points += win2Points;
			break;
		case 3:
			points += win3Points;
			break;
		}
	}

	public DamageRange easyPlayDamage(DamageRange damage)
	{
		if (string.IsNullOrEmpty(TheGame.buildConfiguration.easePlayDamage)) {
			return damage;
		} else {			
			float range = damage.max - damage.min;
			// Maps the share window onto the given range: 10 to 20 with minDamage_ 0.25 and
			// maxDamage_ 1 becomes 12.5 to 20.
			return new DamageRange(damage.min + range * minDamage_, damage.min + range * maxDamage_);
		}
	}

	public float easyPlayEnemyHealth(float health)
	{
		if (string.IsNullOrEmpty(TheGame.buildConfiguration.easePlayEnemyHealth))
		{
			return health;
		} else {
			return health * healthMultiplier_;
		}
	}

	public void levelRestarted()
	{
		points += restartPoints;
	}

	public void hardcoreWin()
	{
		points += hardcoreWinPoints;
	}

	public void hardcoreFail()
	{
		points += hardcoreFailPoints;
	}

	public void heartLost()
	{
		points += heartLostPoints;
	}
}
