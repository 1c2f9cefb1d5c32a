/*
 * Holds a named spawn point, a spawn interval and the units it spawns.
 */
using System.Collections.Generic;

namespace GameGenerator
{
    public class GeneratedDivision
    {
        public string spawnpointName { get; set; }
        public float spawnInterval { get; set; }

        public List<GeneratedUnit> units { get; set; }
    }
}
