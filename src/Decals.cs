/*
 * Leaves footprints behind a moving unit and spawns blood decals on demand. Each frame, Update
 * checks whether the object has moved farther than seedDistance since the last footprint. If it
 * has, it takes a footprint from the shared pool, places it near the unit turned to the unit's
 * facing, and starts a short cooldown. createDecal instantiates a BloodDecal prefab just below the
 * unit, with a randomly jittered size that grows with its argument. Start must run before Update
 * because it fills the pool reference and the squared distance.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Decals : MonoBehaviour
{
    public GameObject footprint_prefab;
    public Vector3 offset;

    private float currentDelay;
    private HumanBase humanBase_;
    private Vector3 lastPosition_;
    /// <summary>
    /// Squared so that Update can compare against sqrMagnitude without a square root; a
    /// seedDistance of 8 gives 64.
    /// </summary>
    private float sqrSeedDistance_;
    private ObjectsPool footprintsPool_;

    public bool seedFootprints = true;

    public float seedDistance = 8.0f;

    public bool seedBlood = true;

    float updateDelay = 0.07f;

    /// <summary>
    /// Copies only the four tuning fields from the template; the pool, cached distance and last
    /// position are left as they are.
    /// </summary>
    public void initWithTemplate(Decals template)
    {
        offset = template.offset;
        seedFootprints = template.seedFootprints;
        seedDistance = template.seedDistance;
        seedBlood = template.seedBlood;
    }

    public void Start()
    {
        lastPosition_ = transform.position;

        sqrSeedDistance_ = seedDistance * seedDistance;

        footprintsPool_ = PoolsAggregator.instance.footprintsPool;
        humanBase_ = GetComponent<HumanBase>();
    }

    void Update()
    {
        if (Time.time >= currentDelay && seedFootprints)
        {
            if ((transform.position - lastPosition_).sqrMagnitude > sqrSeedDistance_)
            {
                // The last position is updated even when no footprint gets placed (no HumanBase,
                // or an empty pool), so the next try waits for another seedDistance of movement.
                lastPosition_ = transform.position;

                Vector3 pos = new Vector3(transform.position.x + Random.Range(-2f, 2f), transform.position.y, transform.position.z + offset.z + Random.Range(-2f, 2f));

                if (humanBase_ != null)
                {
                    Quaternion quat = Quaternion.Euler(0, -humanBase_.CurrentAngle, 0);
                    GameObject footprint = footprintsPool_.getGameObject();

                    if (footprint != null)
                    {
                        footprint.transform.position = pos;
                        footprint.transform.rotation = quat;
                        // The cooldown starts only once a footprint has actually been placed.
                        currentDelay = Time.time + updateDelay;
                    }
                }

            }

        }
    }

    public void createDecal(float size)
    {
        if (seedBlood)
        {
            Vector3 pos = new Vector3(transform.position.x + Random.Range(-2f, 2f), transform.position.y - 5,
                transform.position.z + Random.Range(-2f, 2f));

            Quaternion quat = Quaternion.Euler(0, GetComponent<HumanBase>().CurrentAngle + Random.Range(0, 360), 0);
            GameObject decalObj = Instantiate(Resources.Load("BloodDecal"), pos, quat) as GameObject;
	
            // Each size step adds 7 to width and height, plus up to 5 of random jitter either way;
            // a size of 2 adds 14.
            decalObj.GetComponent<Sprite>().SetSize(decalObj.GetComponent<Sprite>().width + Random.Range(-5f, 5f) + 7 * size,
                decalObj.GetComponent<Sprite>().height + Random.Range(-5f, 5f) + 7 * size);
        }
    }
}
