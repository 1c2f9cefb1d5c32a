/*
 * Runs a door landmark off the timer of the first additional wave manager. As the next wave nears,
 * it sends background units along a waypoint path and then opens the door. When the wave starts,
 * it marks itself busy until the largest division should have finished spawning. A bit-flag
 * integer records whether the door is open or closed, whether the parade has started and whether a
 * wave is running. Update reads these flags every frame to pick the next transition, and closing
 * the door resets the cycle.
 */
using UnityEngine;
using System.Collections;

public class Landmark_Desert_2_2 : Landmark
{
    /// <summary>
    /// Bit values combined in doorState; closeDoor and openDoor keep DoorIsClosed and DoorIsOpen
    /// from being set together.
    /// </summary>
    private enum DoorStates
    {
        DoorIsClosed = 0x01,
        DoorIsOpen  = 0x02,
        UnitsOnBack = 0x04,
        Wave        = 0x08,
    }
    
    public SpawnPoint spawnPointBackgroundUnits;
    public string passiveAnimation = string.Empty;
    
    public GameObject preWaveParticle;
    public float preWaveBackgroundUnitsTime = 20.0f;
    public float preWaveTime = 5.0f;

    public string preWaveAnimation = string.Empty;
    public string closeWaveAnimation = string.Empty;

    public float waveTime = 1.0f;
    public string waveAnimation = string.Empty;

    private float lastUnitTime;
    public bool enemiesIsRelease{get; private set;}
    private WavesManager_add waveManager_;

    private int doorState = (int)DoorStates.DoorIsClosed;

    public override string landmarkName {get {return "Landmark_Desert_2_2";}}
    public override bool isContinuous {get {return true;}}

    /// <summary>
    /// Reads Ready only while the door is open and no wave is running; every other flag combination
    /// reads as Casting, whatever base.state holds.
    /// </summary>
    public override State state
    {
        get
        {
            State ret = State.Casting;
            if (checkFlag(DoorStates.DoorIsOpen) && !checkFlag(DoorStates.Wave))
            {
                ret = State.Ready;
            }
            return ret;
        }
        set
        {
            base.state = value;
        }
    }
    
    public override bool landmarkEnabled{ get { return checkFlag(DoorStates.DoorIsOpen) && !checkFlag(DoorStates.Wave); } }
    
    /// <summary>
    /// Caches the first entry of additionalWaveManager on first use; while that array is empty it
    /// stays null and is retried on each access.
    /// </summary>
    private WavesManager_add waveManager
    {
        get
        {
            if (waveManager_==null && WavesManager.instance.additionalWaveManager.Length>0)
                waveManager_ = WavesManager.instance.additionalWaveManager[0];
            return waveManager_;
        }
    }

    protected override void Start()
    {
        base.Start();
        
        if (waveManager != null)
        {
            waveManager.onWaveStartedEvent += waveStart;
        }

        enemiesIsRelease = false;
    }
    
    protected override void Update()
    {
        base.Update();
        
        if (TheGame.instance.levelComplete || waveManager == null || waveManager.State == WavesManager.StateType.NoMoreWaves) 
        {
            return;
        }
            
        // Seconds left until the next wave; this goes negative once that time has passed.
        var time = waveManager.nextWaveTime - Time.time;
        // Closes the door again if the countdown was pushed back above the parade threshold,
        // unless a wave is still running. A value exactly equal to preWaveBackgroundUnitsTime
        // triggers neither this branch nor the parade branch.
        if (time > preWaveBackgroundUnitsTime && !checkFlag(DoorStates.DoorIsClosed) && !checkFlag(DoorStates.Wave)) 
        {
            closeDoor();
        }
        // With the defaults of 20 and 5, the parade starts once fewer than 20 s remain and the
        // door opens once fewer than 5 s remain.
        if (time < preWaveBackgroundUnitsTime && !checkFlag(DoorStates.UnitsOnBack))
        {
            StartCoroutine(preWaveBackgroundUnits(waveManager.waves[waveManager.currentWave]));
        }
        if (time < preWaveTime && !checkFlag(DoorStates.DoorIsOpen))
        {
            openDoor();
        }
        // Clears the busy flag once the estimated end of spawning has passed, which makes the
        // landmark Ready again if the door is still open.
        if (checkFlag(DoorStates.Wave) && Time.time > lastUnitTime)
        {
            deleteFlag(DoorStates.Wave);
        }
    }

    /// <summary>
    /// Closing here clears UnitsOnBack, so the parade can run again once the extended countdown
    /// drops below the threshold.
    /// </summary>
    public void addTimeToNextWave(float time)
    {
        if (waveManager != null)
        {
            waveManager.addTimeToNextWave(time);
            closeDoor();
        }
    }
    
    /// <summary>
    /// Restores the starting flags: only the closed bit stays set.
    /// </summary>
    void closeDoor(bool withSound = true)
    {
        playAnimation(closeWaveAnimation);
        if (withSound) AudioManager.instance.playSound("landmarksSFX/DoorClosing", gameObject, false, false);
        preWaveParticle.particleSystem.Stop();
        setFlag(DoorStates.DoorIsClosed);
        deleteFlag(DoorStates.DoorIsOpen);
        deleteFlag(DoorStates.UnitsOnBack);
        deleteFlag(DoorStates.Wave);
    }
    
    void openDoor()
    {        
        playAnimation(preWaveAnimation);
        AudioManager.instance.playSound("landmarksSFX/DoorOpening", gameObject, false, false);
        preWaveParticle.particleSystem.Play();
        // Moves the base class coolingStartedAt forward by one cooldown each time the door opens.
        coolingStartedAt += cooldown;
        setFlag(DoorStates.DoorIsOpen);
        deleteFlag(DoorStates.DoorIsClosed);
    }

    /// <summary>
    /// Each unit of the wave's first division spawns at waypoint 0 and is routed through the
    /// remaining waypoints. Two frames later it is untagged, scaled to 0.8 and given a castDelay of
    /// 200 if it has MobsAbilities. The next unit follows after the division's spawnInterval.
    /// </summary>
    IEnumerator preWaveBackgroundUnits(object nextWave)
    {
        Wave wave = (Wave)nextWave;
        // This is set before the first yield, so it is already in place when StartCoroutine
        // returns to Update, and no second parade can start.
        setFlag(DoorStates.UnitsOnBack);
        foreach (var waveDivision in wave.divisions[0].units)
        {
            var human = UnitsLayer.instance.SpawnUnit(waveDivision, spawnPointBackgroundUnits.waypoints[0].position, true);
            human.ResetDestination();
            for(int i = 1; i < spawnPointBackgroundUnits.waypoints.Length; ++i)
            {
                human.AddDestination(spawnPointBackgroundUnits.waypoints[i].position);
            }
            yield return null;
            yield return null;
            human.tag = Tag.Untagged;
            human.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            var ability = Utils.bindObject<MobsAbilities>(human.gameObject);
            if (ability != null)
            {
                ability.castDelay = 200.0f;
            }
            yield return new WaitForSeconds(wave.divisions[0].spawnInterval);
        }
    }

    protected override void onRewindToSnapshot(int waveIndex, Landmark.LandmarkSnapshotBase snapshot)
    {
        base.onRewindToSnapshot(waveIndex, snapshot);
        closeDoor();
    }

    /// <summary>
    /// Uses the division in inProgressWave with the most units; for example, 10 units at a 1.5 s
    /// interval give lastUnitTime = now + 15 + 5. The comparison is strict, so on a tie the first
    /// such division wins.
    /// </summary>
    void waveStart(Wave obj)
    {
        setFlag(DoorStates.Wave);
        enemiesIsRelease = true;

        var maxUnits = 0f;
        var duration = 0f;
        foreach (var division in waveManager.inProgressWave.divisions)
        {
            if (division.units.Length > maxUnits)
            {
                maxUnits = division.units.Length;
                duration = division.spawnInterval;
            }
        }

        lastUnitTime = Time.time + maxUnits * duration + 5f;
    }
    
    /// <summary>
    /// True only if every bit of state is set in doorState.
    /// </summary>
    private bool checkFlag(DoorStates state)
    {
        return (doorState & (int)state) == (int)state;
    }
    /// <summary>
    /// Adds the bit only when it is absent, and deleteFlag subtracts it only when present, so the
    /// arithmetic never spills into other bits; for example, closed (1) plus open (2) gives 3.
    /// </summary>
    private void setFlag(DoorStates state)
    {
        if (!checkFlag(state))
            doorState += (int)state;
    }
    private void deleteFlag(DoorStates state)
    {
        if (checkFlag(state))
            doorState -= (int)state;
    }
}
