/*
 * Landmark that counts distinct enemies it has damaged and keeps the FireRiverDamage statistic at
 * the best count reached. Start reads the stored counter as the count to beat.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Landmark_Desert_2_1 : Landmark
{

    public ParticleSystem flameParticle;

    public override string landmarkName
    {
        get
        {
            return "Landmark_Desert_2_1";
        }
    }

    public override bool isContinuous
    {
        get
        {
            return true;
        }
    }

    protected override void Start()
    {
        base.Start();

        prevDamagedEnemies = StatisticsController.instance.getCounterValue(StatisticsController.Counters.FireRiverDamage);
    }

    public void addDamagedEnemy(EnemyBase enemy)
    {
        // The list check makes each enemy count once, however often it is damaged.
        if (!damagedEnemies.Contains(enemy))
        {
            damagedEnemies.Add(enemy);
            currentDamagedEnemies += 1;
            // Once the count first passes the stored best, the counter is cleared and set to this
            // total. Each later new enemy adds 1. For example, with a best of 5, the 6th enemy
            // sets it to 6 and the 7th makes it 7.
            if (currentDamagedEnemies > prevDamagedEnemies)
            {
                if (!isCleared)
                {
                    stat_DamagedEnemyAchieve(currentDamagedEnemies, true);
                    isCleared = true;
                }
                else
                {
                    stat_DamagedEnemyAchieve(1, false);
                }
                prevDamagedEnemies = currentDamagedEnemies;
            }
        }
    }

    private int prevDamagedEnemies;
    private int currentDamagedEnemies;
    private bool isCleared;
    private List<EnemyBase> damagedEnemies = new List<EnemyBase>();

    protected virtual void stat_DamagedEnemyAchieve(int count = 1, bool clear = false)
    {
        if (clear)
        {
            StatisticsController.instance.clearOtherCounter(StatisticsController.Counters.FireRiverDamage);
        }
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.FireRiverDamage, count);
    }
}
