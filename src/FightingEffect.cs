/*
 * Spawns a cartoon fight effect over clusters of fighting units and stops such effects once the
 * fight around them breaks up. Once every checkingDelay seconds, if at least four units are
 * fighting, it looks for the first uncounted unit whose 30-unit sphere holds four or more
 * fighting, non-paralysed units. It marks all of them as counted and spawns one effect at their
 * average position, unless another effect lies within 200 units. Every frame, each effect in the
 * list rechecks its own sphere; below four fighters it stops its particles and is dropped from the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FightingEffect : MonoBehaviour
{
    private float checkingDelay = 1f;
    float timer;
    private int fightingHumansLimit = 4;
    private int humansInRangeLimit = 4;
    private float fightingRange = 30f;
    private float spawningRange = 200f;

    List<GameObject> fightingEffects = new List<GameObject>();
    List<HumanBase> alreadyCountedHumans = new List<HumanBase>();

    void Start()
    {
        timer = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > timer)
        {
            HumanBase[] units = UnitsLayer.instance.GetUnits(UnitsLayer.fightingHumans);

            // A counted unit stays counted only while it still exists and is fighting, so a unit
            // that leaves combat can seed a new cluster later.
            alreadyCountedHumans = alreadyCountedHumans.Where(x => x != null && x.State == HumanBase.UnitState.Fight).ToList();

            if (units.Length >= fightingHumansLimit)
            {
                foreach (var human in units)
                {
                    if (alreadyCountedHumans.Contains(human))
                    {
                        continue;
                    }

                    // The HashSet removes duplicates when one unit has several colliders inside
                    // the sphere.
                    HashSet<HumanBase> humansInRange =
                        new HashSet<HumanBase>(
                            Physics.OverlapSphere(human.transform.position, fightingRange).Select(x => x.GetComponent<HumanBase>()).Where(x => x != null && x.State == HumanBase.UnitState.Fight && !x.isParalyze));

                    if (humansInRange.Count >= humansInRangeLimit)
                    {
                        Vector3 spawnPosition = new Vector3(0,0,0);
                        foreach (var humanInRange in humansInRange)
                        {
                            alreadyCountedHumans.Add(humanInRange);
                            spawnPosition += humanInRange.transform.position;
                        }
                        // Average position of the cluster; units at x 0, 10, 20 and 30 give x 15.
                        spawnPosition /= humansInRange.Count;
                        
                        
                        float dist = spawningRange;

                        if (fightingEffects.Count > 0)
                        {
                            // Distance to the nearest existing effect; when there are none, the
                            // default of spawningRange lets the spawn go ahead.
                            dist = fightingEffects.Select(x => Vector3.Distance(x.transform.position, spawnPosition)).Min();
                        }

                        if (dist >= spawningRange)
                        {
                            spawnPosition = new Vector3(spawnPosition.x, spawnPosition.y + 10, spawnPosition.z);
                            fightingEffects.Add(Instantiate(Resources.Load("CartoonFight"), spawnPosition, human.transform.rotation) as GameObject);
                        }

                        // At most one cluster is handled per check, even when no effect was
                        // spawned for it.
                        break;
                    }
                }
            }

            timer = Time.time + checkingDelay;
        }

        if (fightingEffects.Count > 0)
        {
            var newEffectsList = new List<GameObject>();

            foreach (var fightEffect in fightingEffects)
            {
                HashSet<HumanBase> humansInRange =
                        new HashSet<HumanBase>(
                            Physics.OverlapSphere(fightEffect.transform.position, fightingRange).Select(x => x.GetComponent<HumanBase>()).Where(x => x != null && x.State == HumanBase.UnitState.Fight));

                // Unlike the spawn test, paralysed fighters count here.
                if (humansInRange.Count >= humansInRangeLimit)
                {
                    newEffectsList.Add(fightEffect);
                }
                else
                {
                    // A stopped effect is only dropped from the list; the list is rebuilt each
                    // frame from the effects that still have enough fighters.
                    Utils.applyToAllObjectsRecursively(fightEffect.transform,
                        (obj) =>
                        {
                            if (obj.particleSystem != null)
                            {
                                obj.particleSystem.Stop();
                            }
                        });
                }
                
            }

            fightingEffects = newEffectsList;
        }
    }
}
