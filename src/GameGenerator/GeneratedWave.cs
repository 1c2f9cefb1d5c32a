/*
 * Holds a generated wave's start time, cost and divisions.
 */
using System.Collections.Generic;

namespace GameGenerator
{
    public class GeneratedWave
    {
        public float timeToStart { get; set; }
        public int waveCost { get; set; }
        public List<GeneratedDivision> divisions { get; set; }
    }
}
