/*
 * Replaces the contents of a WavesManager with objects built from a GeneratedLevel. It destroys
 * the existing wave and division objects and collects the SpawnPoints under the manager. It then
 * creates one Wave GameObject per generated wave and one Division child per generated division.
 * Units are resolved to prefabs by name from the enemy path list. Spawn points are stored in a
 * field during ChangeWaveManager because CreateDivision reads them.
 */
using System;
using GameGenerator;

public class WaveManagerGenerator
{
    SpawnPoint[] points;
    string[] enemies;

    public WaveManagerGenerator(string[] enemies_)
    {
        enemies = enemies_;
    }

    public void ChangeWaveManager(ref WavesManager manager_, GameGenerator.GeneratedLevel levelGen)
    {
        ClearWaves(manager_);
        points = GetSpawnPoints(manager_);
        // The old array is replaced rather than resized, so its length always equals the generated
        // wave count.
        manager_.waves = new Wave[levelGen.waves.Count];
        for (int i = 0; i < levelGen.waves.Count; i ++)
        {
            manager_.waves[i] = CreateWave(levelGen.waves[i], manager_, i);
        }
    }

    Wave CreateWave (GameGenerator.GeneratedWave waveToGen, WavesManager manager, int id)
    {
        var waveObj = new UnityEngine.GameObject("Wave_" + (id + 1).ToString());
        // The object stays inactive while the Wave component is added and its timing and cost are
        // set. Unity delays Awake and OnEnable on inactive objects, so those run with the values
        // already assigned.
        waveObj.SetActive(false);
        var wave = waveObj.AddComponent<Wave>();

        waveObj.transform.parent = manager.transform;
        wave.timeToStart = waveToGen.timeToStart;
        wave.waveCost = waveToGen.waveCost;
        waveObj.SetActive(true);
        wave.divisions = new Division[waveToGen.divisions.Count];
        for (int i = 0; i < waveToGen.divisions.Count; i++)
        {
            wave.divisions[i] = CreateDivision(waveToGen.divisions[i], wave, i);
        }
        return wave;
    }

    Division CreateDivision (GameGenerator.GeneratedDivision divisionToGen, Wave wave, int id)
    {
        var divisionObj = new UnityEngine.GameObject("Division_" + (id + 1).ToString());
        var division = divisionObj.AddComponent<Division>();

        divisionObj.transform.parent = wave.transform;
        division.spawnInterval = divisionToGen.spawnInterval;
        // Spawn points are matched by exact GameObject name; a name with no match leaves
        // spawnPoint null.
        division.spawnPoint = Array.Find<SpawnPoint>(points, (point) => { return point.name == divisionToGen.spawnpointName; });
        division.units = new UnityEngine.GameObject[divisionToGen.units.Count];

        for (int i = 0; i < divisionToGen.units.Count; i++)
        {
            division.units[i] = CreateEnemy(divisionToGen.units[i], division);
        }
        return division;
    }

    UnityEngine.GameObject CreateEnemy (GameGenerator.GeneratedUnit unitToGen, Division division)
    {
        // Matching is by substring in array order: unit "Peasant" also matches a path containing
        // "FatPeasant" if that path comes first in enemies.
        var enumUnit = Array.Find(enemies, (enemy) => { return enemy.Contains(unitToGen.name); });
        return TheGame.instance.objectsLibrary.getObjectByPath(enumUnit);
    }

    void ClearWaves (WavesManager manager)
    {
        // Divisions are destroyed before their wave, working from the last wave backwards.
        for (int waveId = manager.waves.Length - 1; waveId >= 0 ; waveId--)
        {
            var wave = manager.waves[waveId];
            for (int divisionId = wave.divisions.Length - 1; divisionId >= 0; divisionId--)
            {
                var division = wave.divisions[divisionId];
                UnityEngine.Object.Destroy(division.gameObject);
            }
            UnityEngine.Object.Destroy(wave.gameObject);
        }

        // Unity's Destroy takes effect at the end of the frame, while the array entries are nulled
        // immediately.
        Array.Clear(manager.waves, 0, manager.waves.Length);
    }

    SpawnPoint[] GetSpawnPoints (WavesManager manager)
    {
        return manager.transform.GetComponentsInChildren<SpawnPoint>();
    }
}
