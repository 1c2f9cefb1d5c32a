/*
 * Holds a generated level's money amount and its list of waves.
 */
using System.Collections.Generic;

namespace GameGenerator
{
    public class GeneratedLevel
    {
        public int money { get; set; }
        public List<GeneratedWave> waves { get; set; }
    }
}
