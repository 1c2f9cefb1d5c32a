/*
 * Builds a fixed three-wave GeneratedLevel with no randomness, in the same shape that
 * LevelGenerator produces and WaveManagerGenerator consumes. Its spawnpoint names must match
 * SpawnPoint object names under the waves manager. Its unit names must appear within the enemy
 * prefab paths passed to WaveManagerGenerator, because divisions and enemies are resolved by those
 * names.
 */
using System.Collections.Generic;
using GameGenerator;

public class TempGameGenerator
{
    public static GeneratedLevel GetLevel()
    {
        var level = new GeneratedLevel();
        var wave1 = new GeneratedWave();
        var wave2 = new GeneratedWave();
        var wave3 = new GeneratedWave();
        
        var division1 = new GeneratedDivision();
        var division2 = new GeneratedDivision();
        var division3 = new GeneratedDivision();
        var division4 = new GeneratedDivision();
        var division5 = new GeneratedDivision();
        
        // Each unit object is reused in several lists, so these entries carry only a name and are
        // not per-slot data.
        var peasant = new GeneratedUnit();
        var fatPeasant = new GeneratedUnit();
        var soldier = new GeneratedUnit();
        
        peasant.name = "Peasant";
        fatPeasant.name = "FatPeasant";
        soldier.name = "Soldier";
        
        division1.spawnInterval = 1.5f;
        division1.spawnpointName = "SpawnPoint_1";
        division1.units = new List<GeneratedUnit>() {peasant, peasant};
        
        division2.spawnInterval = 1.5f;
        division2.spawnpointName = "SpawnPoint_1";
        division2.units = new List<GeneratedUnit>() {peasant, peasant};
        
        division3.spawnInterval = 1.5f;
        division3.spawnpointName = "SpawnPoint_2";
        division3.units = new List<GeneratedUnit>() {fatPeasant};

        division4.spawnInterval = 2f;
        division4.spawnpointName = "SpawnPoint_1";
        division4.units = new List<GeneratedUnit>() {fatPeasant, fatPeasant};
        
        division5.spawnInterval = 2f;
        division5.spawnpointName = "SpawnPoint_2";
        division5.units = new List<GeneratedUnit>() {soldier};
        
        // The first wave costs 0, while the later waves share a cost of 100.
        wave1.timeToStart = 30;
        wave1.waveCost = 0;
        wave1.divisions = new List<GeneratedDivision>() {division1};
        
        wave2.timeToStart = 30f;
        wave2.waveCost = 100;
        wave2.divisions = new List<GeneratedDivision>() {division2, division3};
        
        wave3.timeToStart = 30f;
        wave3.waveCost = 100;
        wave3.divisions = new List<GeneratedDivision>() {division4, division5};
        
        // Only waves are filled in, so money keeps whatever default GeneratedLevel has.
        level.waves = new List<GeneratedWave>() { wave1, wave2, wave3 };
        
        return level;
    }
}
