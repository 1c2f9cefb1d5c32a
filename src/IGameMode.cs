/// <summary>
/// Difficulty multipliers of the game mode.
/// </summary>
public interface IGameMode
{
	float enemyHealthMultiplier {get;}
	int applyEnemyHealthMultiplierFromLevel {get;}
	float skillPriceMultiplier {get;}
}
