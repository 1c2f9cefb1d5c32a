/*
 * Runs one enemy wave as a set of Division components. StartWave links each division back to the
 * wave, totals their initial units and counts that total down through the divisions' onEnemySpawn
 * events. Reset and everybody-out requests are forwarded to every division. timeToStart is scaled
 * by a skill-tree value when the component wakes.
 */
using System;

using UnityEngine;


public class Wave : MonoBehaviour
{
    public const string waveButton = "GUI/Startwave/Startwave_Button";
    
    public enum ShowButtonCondition
    {
        PrevWaveOut,
        NoEnemies,
        DontShow
    }
    
    public enum WaveStartCondition
    {
        Immediately,
        DontStart
    }
    
	public float timeToStart;

	public Division[] divisions;
	public ShowButtonCondition showButton;
	public WaveStartCondition startCondition;
    
	private float spawnTime;
	private int unitsCount_;
	public int UnitsCount
	{
		get { return unitsCount_; }
	}

    private int leftWaveUnits_;
    public int leftWaveUnits
    {
        get { return leftWaveUnits_; }
    }

    public Action<EnemyBase> onEnemySpawn;
    public int waveCost = 0;
    
    /// <summary>
    /// True as soon as any division reports units; an empty divisions array gives false.
    /// </summary>
    public bool hasUnits
    {
       get
       {
          for(int i = 0; i < divisions.Length; ++i)
          {
             if(divisions[i].hasUnits)
             {
                return true;
             }
          }
          return false;
       }
    }
	
	public void StartWave()
	{
        leftWaveUnits_ = 0;
		for (int i = 0; i < divisions.Length; i++)
		{
			divisions[i].ParentWave = this;
            leftWaveUnits_ += divisions[i].InitialUnitsCount;
            // Removing before adding keeps one subscription when StartWave runs again, so each
            // spawn lowers the count once; the total restarts from zero on each start.
            divisions[i].onEnemySpawn -= enemySpawned;
            divisions[i].onEnemySpawn += enemySpawned;
			divisions[i].StartDivision();
		}
	}

    private void enemySpawned(EnemyBase enemy)
    {
        leftWaveUnits_--;
    }
    
    public void resetWave()
	{
		for (int i = 0; i < divisions.Length; i++)
		{
			divisions[i].resetDivision();
		}
	}

	public void markAsEverybodyOut()
	{
		for (int i = 0; i < divisions.Length; i++)
		{
			divisions[i].markAsEverybodyOut();
		}
	}

	public void DecreaseUnitsCount()
	{
        unitsCount_--;
        WavesManager.instance.DecreaseEnemiesCount();
	}

	void Awake()
	{
        // Applied once per instance; for example, 10 seconds with a skill value of 0.8 becomes 8.
        timeToStart *= SkillTreeController.instance.getSkillValue(TDSkillTree.Skill.PlayerWavetime);
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
