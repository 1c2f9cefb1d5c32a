/*
 * Casts a lightning storm from a landmark: castLightning spawns a fixed number of strikes one
 * after another with random pauses, and each strike waits damageDelay before marking and damaging
 * enemies around its road hit point. Strike points are taken near a random live enemy or on a
 * random road mesh, then retried to keep clear of earlier strikes and land on visible road.
 * isStorm_ serializes storms, so a second execute waits for the running one, and stop ends the
 * storm at the top of the next strike.
 */
using UnityEngine;
using System.Collections;

public class LM_Rain : LandmarkAbility
{
    public GameObject abilityEffect;

    public float armorReduce;
    public float critChance;
    public float critPower;

    public int lightningCommonCount = 4;
    public int lightningEnemyCount = 2;

    public float enemyRadius = 25.0f;
    public float lightningCooldownMin = 2.0f;
    public float lightningCooldownMax = 4.0f;

    public int abilityDamage = 6;
    public float abilityRadius = 80.0f;

    /// <summary>
    /// Holds the spawned strike effects of the running storm, indexed by strike number; sized in
    /// Awake to lightningCommonCount, the count execute passes.
    /// </summary>
    GameObject[] lightnings;

    public GameObject[] roadTriggerObject;

    public float damagedUnitsExtraPriority = 0.5f;

    public GameObject particle;

    public string soundName;
    
    public override bool isReady { get { return true; } }

    public float damageDelay;
    public float destroyAllDelay;

    Mesh[] road;
    bool stop_ = false;

    bool isStorm_ = false;
    int lightningsCount_ = 0;

    protected override void Awake()
    {
        lightnings = new GameObject[lightningCommonCount];
        
        System.Array.Resize<Mesh>(ref road, roadTriggerObject.Length);
        for (int i = 0; i < roadTriggerObject.Length; i++)
        {
            MeshFilter filter = roadTriggerObject[i].GetComponent<MeshFilter>();
            if (filter)
            {
                road[i] = filter.mesh;
            }
            else
            {
                filter = roadTriggerObject[i].GetComponentInChildren<MeshFilter>();
                road[i] = filter.mesh;
            }
        }

        base.Awake();
    }

    public override void execute()
    {
        stop_ = false;
        executeInternal(lightningCommonCount);
    }

    void executeInternal(int lightningsCount)
    {
        lightningsCount_ = lightningsCount;
        if (!isStorm_)
        {
            StartCoroutine(castLightning(lightningsCount));
        }
        else
        {
            StartCoroutine(waitForPrevious(lightningsCount));
        }
    }

    /// <summary>
    /// Polls each fixed step until the running storm clears isStorm_, then starts the queued storm.
    /// </summary>
    private IEnumerator waitForPrevious(int lightningsCount)
    {
        while (isStorm_)
        {
            yield return new WaitForFixedUpdate();
        }
        StartCoroutine(castLightning(lightningsCount));
    }

    private IEnumerator castLightning(int lightningsCount)
    {
        isStorm_ = true;
        onCast();

        Vector3 lightningPosition = Vector3.zero;
        int remainEnemyCount = lightningEnemyCount;
        bool hitEnemy = false;
        BlackOutEffect blackOut_ = null;

        // With a particle prefab, the screen darkens first and strikes begin only after the time
        // its blackIn call returns.
        if (particle)
        {
            GameObject particleGO = Instantiate(particle) as GameObject;
            blackOut_ = particleGO.GetComponentInChildren<BlackOutEffect>();
            yield return new WaitForSeconds(blackOut_.blackIn());
        }

        int lightningID = 0;
		while (lightningsCount_ > 0)
        {
            // lightningsCount_ is recomputed from lightningID each pass, so with 4 strikes it
            // reads 4, 3, 2, 1 and the decrement at the loop end reaches 0 after the fourth
            // strike.
            lightningsCount_ = lightningsCount - lightningID;
            if (stop_)
            {
                break;
            }

            // Never aims at an enemy when none are alive or the quota is used, always once the
            // strikes left equal the quota still owed, otherwise a coin flip. With 4 strikes and a
            // quota of 2, if strikes 0 and 1 miss, strike 2 meets lightningID >= 4 - 2 and strikes
            // 2 and 3 are forced onto enemies.
            if (UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies).Length == 0 || remainEnemyCount == 0)
            {
                hitEnemy = false;
            }
            else if (lightningID >= (lightningsCount - remainEnemyCount))
            {
                hitEnemy = true;
            }
            else
            {
                hitEnemy = (Random.Range(0, 2) == 1);
            }

            remainEnemyCount = remainEnemyCount - (hitEnemy ? 1 : 0);
            // Neither counter is reset per outer pass, so once the inner loop's six tries are
            // spent each later outer pass makes one pick; both loops stop after six passes and
            // keep the last point.
            int attemptCount1 = 0;
            int attemptCount2 = 0;

            do
            {
                do
                {
                    lightningPosition = getRandomPoint(Random.Range(0, roadTriggerObject.Length), hitEnemy);
                    attemptCount1++;
                }
                while (!checkLightningPosition(lightningPosition) && attemptCount1 <= 5);
                attemptCount2++;
            }
            while (checkHitRoadAndView(Camera.main.WorldToScreenPoint(lightningPosition)) && attemptCount2 <= 5);

            // castLightning returns null when the screen ray misses the road layer, leaving that
            // slot empty.
            lightnings[lightningID] = castLightning(Camera.main.WorldToScreenPoint(lightningPosition), false);

            float lightningCooldown = Random.Range(lightningCooldownMin, lightningCooldownMax);
            yield return new WaitForSeconds(lightningCooldown);

            lightningsCount_--;
            lightningID++;
        }
        onStopCast();
        
        // An aborted storm blacks out at once; otherwise the coroutine waits for the fade-out.
        if (particle)
        {
            if (isAborted)
            {
                blackOut_.blackOutNow();
            }
            else
            {
                yield return new WaitForSeconds(blackOut_.blackOut());
            }
        }

        yield return new WaitForSeconds(destroyAllDelay);

        // Strike effects are destroyed only after destroyAllDelay, and isStorm_ is cleared last so
        // a queued storm cannot start before clean-up.
        for (int i = lightningsCount - 1; i >= 0; i--)
        {
            Destroy(lightnings[i]);
        }

        isStorm_ = false;
    }

    public override void stop()
    {
        stop_ = true;
        base.stop();
    }

    private Vector3 getRandomPoint(int roadId, bool hitEnemy)
    {
        if (hitEnemy)
        {
            return getEnemyPosition(UnitsLayer.instance.GetUnits(UnitsLayer.liveEnemies));
        }
        else
        {
            return getRandomPosition(roadId, road[roadId].vertexCount);
        }
    }

    /// <summary>
    /// Picks a random road vertex, blends its previous neighbour toward it, then blends that toward
    /// the next neighbour, each weight an integer 30-69 over 100. At 50 and 50 the result is 0.25
    /// prev + 0.25 chosen + 0.5 next; at either end the missing neighbour is replaced by the one on
    /// the other side.
    /// </summary>
    private Vector3 getRandomPosition(int roadId, int pointCount)
    {
        int i = Random.Range(0, pointCount);
        Vector3 p0 = roadTriggerObject[roadId].transform.TransformPoint(road[roadId].vertices[i]);
        int next = i + (i == (pointCount - 1) ? -1 : 1);
        Vector3 p2 = roadTriggerObject[roadId].transform.TransformPoint(road[roadId].vertices[next]);
        int prev = i + (i == 0 ? 1 : -1);
        Vector3 p1 = roadTriggerObject[roadId].transform.TransformPoint(road[roadId].vertices[prev]);

        float t = Random.Range(30, 70);
        Vector3 result = Vector3.Lerp(p1, p0, t / 100);

        t = Random.Range(30, 70);
        result = Vector3.Lerp(result, p2, t / 100);

        return result;
    }

    private Vector3 getEnemyPosition(HumanBase[] enemies)
    {
        HumanBase enemy = enemies[Random.Range(0, enemies.Length)];
        Vector2 pos = Random.insideUnitCircle * enemyRadius;
        return enemy.transform.position + new Vector3(pos.x, 0, pos.y);
    }

    /// <summary>
    /// Rejects a point within abilityRadius of any strike already spawned in this storm; empty
    /// slots are skipped.
    /// </summary>
    bool checkLightningPosition(Vector3 newPosition)
    {
        bool result = true;

        foreach (GameObject lightning in lightnings)
        {
            if (!lightning)
            {
                continue;
            }
            if (Vector3.Distance(newPosition, lightning.transform.position) <= abilityRadius)
            {
                result = false;
            }
        }

        return result;
    }


    /// <summary>
    /// Returns true when the point must be retried: its screen ray misses the road layer or it lies
    /// outside the camera's pixel rect.
    /// </summary>
    bool checkHitRoadAndView(Vector3 position)
    {
        return (
            !(Physics.Raycast(Camera.main.ScreenPointToRay(position), 1000.0f, (int)GameSettings.instance.roadLayer)
            && Camera.main.pixelRect.Contains(position))
        );
    }

    protected virtual void playSound(Vector3 position)
    {
        AudioManager.instance.playSound(soundName, null, false, false, position);
    }
   
    public GameObject castLightning(Vector3 lightningPosition, bool getMousePosition = true)
    {
        GameObject result = null;

        Ray ray = Camera.main.ScreenPointToRay(lightningPosition);
        
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1000.0f, (int)GameSettings.instance.roadLayer))
        {
            StartCoroutine(damageWithDelay(hitInfo.point));

            GameObject abilityEffect_ = Instantiate(abilityEffect, hitInfo.point, abilityEffect.transform.rotation) as GameObject;
            abilityEffect_.transform.position = new Vector3(abilityEffect_.transform.position.x, abilityEffect_.transform.position.y + 100, abilityEffect_.transform.position.z);
            result = abilityEffect_;
        }
        return result;
    }

    private IEnumerator damageWithDelay(Vector3 point)
    {
        if (damageDelay > 0.0f)
        {
            yield return new WaitForSeconds(damageDelay);
        }
        // Enemies within half the radius get the priority buff, and all live enemies in the full
        // radius take damage.
        UnitsLayer.instance.ApplyToAllInRadius(point, abilityRadius / 2.0f, UnitsLayer.onlyEnemies, attackThisMobs);
        HumanBase[] targets = UnitsLayer.instance.ApplyToAllInRadius(point, abilityRadius, UnitsLayer.liveActualEnemies, dealAOEDamage);
        playSound(point);
    }

    private void attackThisMobs(HumanBase enemy, float distance)
    {
        enemy.AddBuff(new PriorityEffect(damagedUnitsExtraPriority));
    }

    void dealAOEDamage(HumanBase enemy, float distance)
    {
        // Damage falls off linearly with distance but never below half of abilityDamage, taken by
        // integer division. With abilityDamage 6 and radius 80, distance 60 gives floor(6 * 0.25)
        // = 1, raised to the minimum of 3; at distance 0 the full 6 lands.
        float distanceMultiplier = 1.0f - (distance / abilityRadius);

        int localDamage = Mathf.FloorToInt(abilityDamage * distanceMultiplier);
        int minimalDamage = Mathf.FloorToInt(abilityDamage / 2);

        if (localDamage < minimalDamage)
        {
            localDamage = minimalDamage;
        }

        enemy.Damage(null, localDamage, HumanBase.DamageType.Unresistable);
    }

    protected virtual void OnlineStat_AbilityUse()
    {
        StatEvent event_ = new StatEvent("ability.use", GameSettings.instance.levelIndex, "Lightning", null, null, WavesManager.instance.waveToShow);

        Stat.instance.sendEventWithDelay(event_);

    }
}
