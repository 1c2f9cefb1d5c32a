/*
 * Computes a unit's weight from its stats and the loaded constants, and returns 0 when no
 * constants object was given.
 */
namespace GameGenerator
{
    public class WeightCalculator
    {
        UnitWeightConst weightConst;
        public WeightCalculator(UnitWeightConst weightConst)
        {
            this.weightConst = weightConst;
        }

        public float GetUnitWeight(float hp, float res, string cast, bool fly, bool shoot)
        {
            float weight = 0;
            if (weightConst != null)
            {
                float castValue = 0;
                if (weightConst.Cast != null)
                    weightConst.Cast.TryGetValue(cast, out castValue);
                // A missing or unknown cast counts as 0. For example, hp 100, res 50, n 100, cast
                // 0.2 and a flying unit with Fly 10 give (100 + 50) × 1.2 + 10 = 190.
                weight = (hp + hp * res/weightConst.n) * (1 + castValue) + (fly ? 1 : 0) * weightConst.Fly + (shoot ? 1 : 0) * weightConst.Shoot;
            }
            return weight;
        }
    }
}
