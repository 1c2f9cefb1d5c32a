/*
 * Returns a pooled footprint to the footprints pool timeToHide seconds after init(true). Start
 * calls init(false), so a new footprint stays idle until init is called with true.
 */
using UnityEngine;

public class Footprint : MonoBehaviour
{
	private float placeTime;
	private bool isActive_;

    public float timeToHide = 3.0f;

    public void init(bool isActive = true)
    {
        isActive_ = isActive;
        placeTime = Time.time;
    }

    void recycle()
	{
		isActive_ = false;

		PoolsAggregator.instance.footprintsPool.recycleGameObject(gameObject);
    }

    void Start()
    {
		init (false);
    }

    // Update is called once per frame
	void Update ()
	{
		if (!isActive_)
		{
			return;
		}

		float worldTime = Time.time - placeTime;

		if (worldTime > timeToHide)
		{
			recycle ();
		}
	}
}
