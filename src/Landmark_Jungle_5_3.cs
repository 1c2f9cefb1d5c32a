/*
 * Runs a jungle door landmark linked to the additional wave manager chosen by WMId. Door state is
 * a bit set in doorState built from DoorStates flags. Update opens the door once the next wave is
 * less than preWaveTime seconds away, clears the Wave flag after an estimated last spawn time, and
 * closes the door when it is neither closed, waiting nor in a wave. The landmark counts as Ready
 * and enabled only while the door is open and no wave is running. Opening and closing move the
 * door with a tween, switch the lever animation and start or stop the pre-wave particles.
 */
using UnityEngine;
using System.Collections;

public class Landmark_Jungle_5_3 : Landmark
{
	#region Variables
	#region Private

	/// <summary>
	/// Each value is a distinct power of two so flags can be combined; the initial doorState of 1
	/// means closed.
	/// </summary>
	private enum DoorStates
	{
		DoorIsClosed	=	1,
		DoorIsOpen		=	2,
		Wave			=	4,
		WaitForWave		=	8,
	}

	private int doorState = 1;
	#endregion

	#region Public

	public GameObject doorSprite;
	public PackedSprite leverSprite;
	public Vector3 doorOpenPosition = Vector3.zero;
	public Vector3 doorClosePosition = Vector3.zero;

	public string leverOnAnim = string.Empty;
	public string leverOffAnim = string.Empty;
	public GameObject preWaveParticle;
	public float preWaveTime = 5;
	public float waveTime = 1;
	/// <summary>
	/// WM номер на который текущий лэнд смотрит
	/// </summary>
	public int WMId; 
	#endregion
	#endregion

	public override string landmarkName
	{
		get
		{
			return "Landmark_Jungle_5_3";
		}
	}

	public override bool isContinuous 
	{ 
		get 
		{ 
			return true; 
		} 
	}

	public override State state 
	{
		get 
		{ 
			State r = State.Casting; 

			// Open alone, or open with WaitForWave, gives Ready; a set Wave flag keeps it Casting.
			if(checkFlag(DoorStates.DoorIsOpen) && !checkFlag(DoorStates.Wave))
			{
				r = State.Ready;
			}
		
			return r; 
		}
		set
		{
			base.state = value;
		}
	}

	public override bool landmarkEnabled 
	{
		get
		{
			return checkFlag(DoorStates.DoorIsOpen) && !checkFlag(DoorStates.Wave);
		}
	}

	private float lastUnitTime;

	/// <summary>
	/// Static, so one value is shared by every instance; Start sets it false and waveStart sets it
	/// true.
	/// </summary>
	public static bool enemiesIsRelease { get; private set; }
	private WavesManager_add waveManager_;
	private WavesManager_add waveManager
	{
		get
		{
			// Resolved on first use and then cached; WMId indexes additionalWaveManager.
			if(waveManager_ == null && WavesManager.instance.additionalWaveManager.Length > 0)
			{
				waveManager_ = WavesManager.instance.additionalWaveManager[WMId];
			}
			return waveManager_;
		}
	}

	#region Methods
	#region Public
	#endregion

	#region UnityMethods
	protected override void Start()
	{
		base.Start();

		enemiesIsRelease = false;
		if(waveManager != null)
		{
			waveManager.onWaveStartedEvent += waveStart;
		}
	}

	protected override void Update()
	{
		base.Update();

		float timeToNextWave = waveManager.nextWaveTime - Time.time;

		// Ends the cycle: once waveStart has cleared WaitForWave and the Wave flag has been
		// cleared later, this shuts the door.
		if(!checkFlag(DoorStates.DoorIsClosed) && !checkFlag(DoorStates.WaitForWave) && !checkFlag(DoorStates.Wave))
		{
			closeDoor();
		}

		// E.g. preWaveTime 5 with the wave 3 seconds away gives 3 < 5 and opens the door; the
		// DoorIsOpen check stops it reopening each frame.
		if(timeToNextWave < preWaveTime && !checkFlag(DoorStates.DoorIsOpen))
		{
			openDoor();
		}

		if(checkFlag(DoorStates.Wave) && Time.time > lastUnitTime)
		{
			deleteFlag(DoorStates.Wave);
		}
	}
	#endregion
	
	/// <summary>
	/// Moves the next wave later and closes the door, so it reopens against the new wave time.
	/// </summary>
	public void addTimeToNextWave(float time)
	{
		if(waveManager != null)
		{
			waveManager.addTimeToNextWave(time);
			closeDoor();
		}
	}

	private void closeDoor(bool withSound = true)
	{
		changeDoorPosition(doorClosePosition);
		playAnimation(leverSprite, leverOffAnim);
		if (withSound)
		{
			AudioManager.instance.playSound("landmarksSFX/JungleDoor", gameObject, false, false, new Vector3());
		}
		preWaveParticle.particleSystem.Stop();
		setFlag(DoorStates.DoorIsClosed);
		deleteFlag(DoorStates.DoorIsOpen);
		deleteFlag(DoorStates.Wave);
		deleteFlag(DoorStates.WaitForWave);
	}

	private void openDoor()
	{
		changeDoorPosition(doorOpenPosition);
		playAnimation(leverSprite, leverOnAnim);
		AudioManager.instance.playSound("landmarksSFX/JungleDoor", gameObject, false, false, new Vector3());
		preWaveParticle.particleSystem.Play();
		coolingStartedAt += cooldown;
		setFlag(DoorStates.DoorIsOpen);
		setFlag(DoorStates.WaitForWave);
		deleteFlag(DoorStates.DoorIsClosed);
	}

	protected override void onRewindToSnapshot(int waveIndex, LandmarkSnapshotBase snapshot)
	{
		base.onRewindToSnapshot(waveIndex, snapshot);

		closeDoor();
	}
	
	private void waveStart(Wave obj)
	{
		setFlag(DoorStates.Wave);
		deleteFlag(DoorStates.WaitForWave);
		enemiesIsRelease = true;
		float unitsCount = 0;
		float spawnInterval = 0;
		// Uses the division with the most units and its interval, e.g. 10 units at 0.5 seconds
		// gives lastUnitTime = now + 5 + 5.
		foreach(Division division in waveManager.inProgressWave.divisions)
		{
			if(division.units.Length > unitsCount)
			{
				unitsCount = division.units.Length;
				spawnInterval = division.spawnInterval;
			}
		}
		lastUnitTime = Time.time + unitsCount * spawnInterval + 5;
	}

	#region Private
	private bool checkFlag(DoorStates state)
	{
		return (doorState & (int)state) == (int)state; 
	}

	/// <summary>
	/// A flag is added only when absent, so the addition never carries into another bit.
	/// </summary>
	private void setFlag(DoorStates state)
	{
		if(!checkFlag(state))
		{
			doorState += (int)state;
		}
	}

	/// <summary>
	/// A flag is subtracted only when present, so other bits are never disturbed.
	/// </summary>
	private void deleteFlag(DoorStates state)
	{
		if(checkFlag(state))
		{
			doorState -= (int)state;
		}
	}

	private void changeDoorPosition(Vector3 newPosition)
	{
		StartCoroutine(changeDoorPositionEnum(newPosition));
	}

	private IEnumerator changeDoorPositionEnum(Vector3 newPosition)
	{
		// Stops any running door tween, waits two frames, then starts a 0.5-second linear move, so
		// a new move replaces one still in progress.
		iTween.Stop(doorSprite);
		yield return null;
		yield return null;
		iTween.MoveTo(doorSprite, iTween.Hash("position", newPosition, "time", 0.5f, "easetype", iTween.EaseType.linear));
	}
	#endregion
	#endregion

}
