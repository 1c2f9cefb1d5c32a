/*
 * Weight constants with defaults 2, 50 and 100, plus a Cast table that starts null.
 */
using System.Collections.Generic;

namespace GameGenerator
{
	public class UnitWeightConst
	{
        public float n = 2.0f;
        public float Fly = 50.0f;
        public float Shoot = 100.0f;
        public Dictionary<string, float> Cast;
    }
}
