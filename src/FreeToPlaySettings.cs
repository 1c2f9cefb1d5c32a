/*
 * An editable asset loaded from Resources that supplies the IGameMode values: an enemy health
 * multiplier with the level it starts at, and a skill price multiplier.
 */
using UnityEngine;

public class FreeToPlaySettings : ScriptableObject, IGameMode
{
	private const string ResourcePath = "Settings/FreeToPlaySettings";

	[System.Serializable]
	public class HealthMultiplier
	{
		public float enemyHealthMultiplier = 1;
		public int applyFromLevel = 3;
	}

	public HealthMultiplier enemyHealth;

	public float baseSkillPriceMultiplier = 1;

	public static FreeToPlaySettings load()
	{
		// Returns null when the asset is missing or of another type.
		return Resources.Load(ResourcePath) as FreeToPlaySettings;
	}

	public float enemyHealthMultiplier
	{
		get
		{
			return enemyHealth.enemyHealthMultiplier;
		}
	}

	public int applyEnemyHealthMultiplierFromLevel
	{
		get
		{
			return enemyHealth.applyFromLevel;
		}
	}

	public float skillPriceMultiplier
	{
		get
		{
			return baseSkillPriceMultiplier;
		}
	}
}
