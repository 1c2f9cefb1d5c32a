/*
 * Moves a goblin child along a two-segment path while the landmark is cooling. Start measures the
 * path length S and the time t the run takes at constant speed V. Update starts the run t seconds
 * before coolingStartedAt + cooldown and plays a separate run animation on each segment. Ready
 * shows idle and casting shows the jump. The current animation name is stored in wave snapshots
 * and replayed on rewind.
 */
using UnityEngine;

public class Landmark_Volcano_4_1 : Landmark
{
	#region Variables
	#region Private
	private const string animationRun1 = "Run_1";
	private const string animationRun2 = "Run_2";
	private const string animationIdle = "Idle";
	private const string animationCast = "Jump";

	private const float V = 25;
	private float S;
	private float t;
	
	private string currentAnim;

	private PackedSprite goblinAnim_;

	private PackedSprite goblinAnim
	{
		get
		{
			if(!goblinAnim_)
			{
				// Looked up once by child name, then cached.
				goblinAnim_ = transform.FindChild("Kamikadze").GetComponent<PackedSprite>();
			}
			return goblinAnim_;
		}
	}
	#endregion

	#region Public
	public float runTime = 10;

	public Transform path1;
	public Transform path2;
	public Transform path3;
	#endregion
	#endregion

	public override string landmarkName
	{
		get
		{
			return "Landmark_Volcano_4_1";
		}
	}

	public override bool isContinuous
	{
		get
		{
			return true;
		}
	}

	#region Methods
	#region Public
	#endregion

	#region UnityMethods
	protected override void Start()
	{
		base.Start();

		S = Vector3.Distance(path1.position, path2.position) + Vector3.Distance(path2.position, path3.position);
		// E.g. segments of 100 and 150 give S = 250 and t = 10 seconds at V = 25.
		t = S / V;
	}

	protected override void Update()
	{
		base.Update();

		if(state == State.Cooling)
		{
			// Seconds since the run should have begun; a negative value means keep waiting.
			float runTime = (Time.time - coolingStartedAt - (cooldown - t)) ;
			if(runTime >= 0)
			{
				float currDist = runTime * V;
				Vector3 newPos = Vector3.zero;
				Vector3 start = path1.position;
				Vector3 target = path2.position;
				float currentShift = 0;
				// Past the first segment the rest of the distance is measured along the second,
				// e.g. a first segment of 100 and currDist 130 place the goblin 30 from path2
				// toward path3.
				if(Vector3.Distance(start, target) < currDist)
				{
					start = path2.position;
					target = path3.position;

					currentShift = Vector3.Distance(path1.position, path2.position);
					currDist -= currentShift;
					if(currentAnim != animationRun2)
					{
						changeGoblinAnim(animationRun2);
					}
				}
				else
				{
					if(currentAnim != animationRun1)
					{
						changeGoblinAnim(animationRun1);
					}
				}
				// MoveTowards stops at the target, so any overshoot leaves the goblin at the
				// segment's end.
				newPos = Vector3.MoveTowards(start, target, currDist);
				goblinAnim.transform.position = newPos;
			}
		}
		
		if(state == State.Ready && currentAnim != animationIdle)
		{
			changeGoblinAnim(animationIdle);
		}
	}
	#endregion

	private void changeGoblinAnim(string newAnim)
	{
		goblinAnim.PlayAnim(newAnim);
		currentAnim = newAnim;
	}

	protected override void onAbilityCast(LandmarkAbility abil)
	{
		base.onAbilityCast(abil);

		if(currentAnim != animationCast)
		{
			changeGoblinAnim(animationCast);
		}
	}

	protected override void onWaveSnapshot(LandmarkSnapshotBase waveSnapshot)
	{
		waveSnapshot.landmarkData = currentAnim;

		base.onWaveSnapshot(waveSnapshot);
	}

	protected override void onRewindToSnapshot(int waveIndex, LandmarkSnapshotBase snapshot)
	{
		base.onRewindToSnapshot(waveIndex, snapshot);

		// Restores the animation name saved by onWaveSnapshot.
		changeGoblinAnim(snapshot.landmarkData as string);
	}
	#endregion
}
