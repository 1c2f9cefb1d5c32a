/*
 * Slows enemies for a fixed window: the coroutine fades the screen in when a particle prefab is
 * set, then every half second gives each newly seen enemy a speed-down buff, and the landmark's
 * sprite animation is sped up for the cast and slowed back afterwards. stop ends the window at its
 * next half-second check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LM_Wind : LandmarkAbility
{
    public GameObject particle;

    public float slow = 0.75f;
    public float slowDuration = 5.0f;

    float currentFPS = 20.0f;
    float startTime_;

    bool stop_ = false;

    public override bool isReady { get { return true; } }

    public override void execute()
    {
        StartCoroutine(slowEnemies(slowDuration));
    }

    public override void stop()
    {
        base.stop();
        stop_ = true;
    }

    IEnumerator slowEnemies(float duration)
    {
        stop_ = false;

        onCast();

        BlackOutEffect blackOut = null;

        if (particle)
        {
            GameObject particleGO = Instantiate(particle) as GameObject;
            blackOut = particleGO.GetComponentInChildren<BlackOutEffect>();
            yield return new WaitForSeconds(blackOut.blackIn());
        }

        EnemyBase[] newEnemies;
        List<EnemyBase> enemies = new List<EnemyBase>();

        // The window starts after the fade-in, not at execute.
        startTime_ = Time.time;
        // The list slows each enemy once per cast; one first seen 2 seconds into a 5-second window
        // gets a 3-second slow, so all slows end together.
        while (Time.time <= startTime_ + duration && !stop_)
        {
            newEnemies = UnitsLayer.instance.GetComponentsInChildren<EnemyBase>();
            foreach (EnemyBase enemy in newEnemies)
            {
                if (!enemies.Contains(enemy))
                {
                    enemy.AddBuff(new SpeedDownEffect(MobsEffects.EffectType.speeddown, slow, startTime_ + slowDuration - Time.time));
                    enemies.Add(enemy);
                }
            }
            yield return new WaitForSeconds(0.5f);
        }

        onStopCast();
        enemies.Clear();

        if (particle)
        {
            if (isAborted)
            {
                blackOut.blackOutNow();
            }
            else
            {
                yield return new WaitForSeconds(blackOut.blackOut());
            }
        }
    }

    protected override void onCast()
    {
        // Saves the first animation's framerate so onStopCast can ramp the landmark from maxFPS
        // back to it.
        currentFPS = landmark.GetComponent<PackedSprite>().animations[0].framerate;
        landmark.GetComponent<Landmark_Highlands_1_4>().changeFPS(currentFPS, landmark.GetComponent<Landmark_Highlands_1_4>().maxFPS);
        base.onCast();
    }

    protected override void onStopCast()
    {
        landmark.GetComponent<Landmark_Highlands_1_4>().changeFPS(landmark.GetComponent<Landmark_Highlands_1_4>().maxFPS, currentFPS);
        base.onStopCast();
    }
}
