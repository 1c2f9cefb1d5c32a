/*
 * Plays a chest landmark's animations in step with its cast and charge events, and reports
 * greedy-enemy counts to the statistics counter. A cast spawns a particle, plays a sound, waits
 * 0.7 s and then plays the open animation followed by the active one. Each added greedy enemy is
 * compared with the highest count seen so far, starting from the stored statistic. Only a new
 * maximum reaches StatisticsController.
 */
using UnityEngine;
using System.Collections;

public class Landmark_Desert_2_3 : Landmark
{
    private class LandmarkSnapshot
    {
        public int prevGreedyEnemiesCount { get; set; }
        public int currentGreedyEnemiesCount { get; set; }
        public bool statIsCleares { get; set; }
    }
    
    private int prevGreedyEnemiesCount;
    
    private int currentGreedyEnemiesCount;
    private bool statIsCleares;
    
    public UnityEngine.GameObject openParticle;
    
    public string openAnimationName = string.Empty;
    public string closeAnimationName = string.Empty;
    
    public string activeAnimationName = string.Empty;
    public string passiveAnimationName = string.Empty;
    
    public override string landmarkName {get {return "Landmark_Desert_2_3";}}
    public override bool isContinuous {get {return true;}}
    
    // Use this for initialization
    protected override void Start()
    {
        base.Start();

        onLandmarkCast += (LandmarkAbility a) =>
        {
            // The coroutine is started by name, so renaming onCast would silently stop it.
            StartCoroutine("onCast");
        };
        onLandmarkCharge += ()=>
        {
            playAnimation(passiveAnimationName);
        };

        onLandmarkStartCharging += (LandmarkAbility a) =>
        {     
            playAnimation(closeAnimationName);
        };
        
        // Seeds the running maximum with the persisted counter, so enemies added this session are
        // reported only after they exceed it.
        prevGreedyEnemiesCount = StatisticsController.instance.getCounterValue(StatisticsController.Counters.GreedyEnemies);
    }
    
    protected override void onRewindToSnapshot(int waveIndex, Landmark.LandmarkSnapshotBase waveSnapshot)
    {
        var snapshot = waveSnapshot.landmarkData as LandmarkSnapshot;
        if (snapshot == null) return;
    }

    /// <summary>
    /// Attaches a new LandmarkSnapshot whose properties keep their default values.
    /// </summary>
    protected override void onWaveSnapshot(Landmark.LandmarkSnapshotBase waveSnapshot)
    {
        var extraSnapshot = new LandmarkSnapshot();
        waveSnapshot.landmarkData = extraSnapshot;
    }

    IEnumerator onCast()
    {
        createParticle(openParticle);
        AudioManager.instance.playSound("landmarksSFX/ChestOpening", gameObject, false, false);
        yield return new WaitForSeconds(0.7f);

        UVAnimation anim = playAnimation(openAnimationName);

        // The active animation is played only if the open animation started, after waiting its
        // full length.
        if (anim != null)
        {
            yield return new WaitForSeconds(anim.GetLength());
            playAnimation(activeAnimationName);
        }
    }

    /// <summary>
    /// Example: if the stored counter is 3, the first three calls change nothing; the fourth call
    /// reports 4 and raises the maximum to 4. While statIsCleares is false, a report clears the
    /// counter and adds the whole current count; otherwise it adds one.
    /// </summary>
    public void addGreedyEnemy()
    {
        currentGreedyEnemiesCount++;
        if (currentGreedyEnemiesCount > prevGreedyEnemiesCount)
        {
            if (!statIsCleares)
            {
                stat_AddGreedyEnemy(currentGreedyEnemiesCount, true);
            }
            else
            {
                stat_AddGreedyEnemy();
            }
            prevGreedyEnemiesCount = currentGreedyEnemiesCount;
        }
    }
    
    /// <summary>
    /// Places the copy under the landmark, one unit up in local space; a null prefab is skipped.
    /// </summary>
    private void createParticle(GameObject particleGO)
    {
        if(particleGO != null)
        {
            var particle = Instantiate(particleGO) as GameObject;
            particle.transform.parent = this.transform;
            particle.transform.localPosition = new Vector3(0,1,0);
        }
    }
    
    /// <summary>
    /// The clear happens before the add, so the count is written to a freshly cleared counter.
    /// </summary>
    protected virtual void stat_AddGreedyEnemy(int count = 1, bool clear = false)
    {
        if(clear)
            StatisticsController.instance.clearOtherCounter(StatisticsController.Counters.GreedyEnemies);
        StatisticsController.instance.addOtherCounter(StatisticsController.Counters.GreedyEnemies, count);
    }
}
