using UnityEngine;

/// <summary>
/// Holds the pools shared by the scene. Parked objects hang under its transform; it is the scene's
/// "PoolsAggregator" object, made on first use if the scene has none.
/// </summary>
public class PoolsAggregator : MonoBehaviour
{
	public enum PoolNames
	{
		BuildButtonsPool
	}

	private const string SoundPath = "GameObjects/Sound";
	private const string FootprintPath = "GameObjects/Footprint";
	private const string RallyPointButtonPath = "GUI/BuildMenu/RallyPointButton";
	private const string BuildButtonPath = "GUI/BuildMenu/GUI_Build_Landmark_MenuButton";

	private ObjectsPool soundsPool_;
	private ObjectsPool footprintsPool_;
	private ObjectsPool rallyPointPool_;
	private ObjectsPool buildButtonsPool_;

	static PoolsAggregator instance_;
	public static PoolsAggregator instance
	{
		get
		{
			if (instance_ == null)
			{
				var go = GameObject.Find("PoolsAggregator");
				if (go == null)
					go = new GameObject("PoolsAggregator");
				instance_ = go.GetComponent<PoolsAggregator>();
				if (instance_ == null)
					instance_ = go.AddComponent<PoolsAggregator>();
			}
			return instance_;
		}
	}

	public ObjectsPool soundsPool
	{
		get
		{
			// A sound lent to an object is taken off it on return, so it outlives that object.
			if (soundsPool_ == null)
				soundsPool_ = new ObjectsPool(10, 5, SoundPath, transform.position, park, park);
			return soundsPool_;
		}
	}

	public ObjectsPool footprintsPool
	{
		get
		{
			// A fixed number of footprints: when all are out, the next one is not placed.
			if (footprintsPool_ == null)
				footprintsPool_ = new ObjectsPool(40, 0, FootprintPath, transform.position, park, park);
			return footprintsPool_;
		}
	}

	public ObjectsPool rallyPointPool
	{
		get
		{
			if (rallyPointPool_ == null)
				rallyPointPool_ = new ObjectsPool(1, 1, RallyPointButtonPath, transform.position, (x) =>
				{
					park(x);
					x.GetComponent<GuiBuildMenuButton>().clickCleaner();
				}, park);
			return rallyPointPool_;
		}
	}

	public ObjectsPool getPool(PoolNames name)
	{
		switch (name)
		{
			case PoolNames.BuildButtonsPool:
				if (buildButtonsPool_ == null)
					buildButtonsPool_ = new ObjectsPool(5, 1, BuildButtonPath, transform.position, (x) =>
					{
						park(x);
						x.GetComponent<GUI_Build_Landmark_MenuButton>().clickCleaner();
					}, park);
				return buildButtonsPool_;
			default:
				return null;
		}
	}

	void park(GameObject go)
	{
		go.transform.parent = transform;
	}
}
