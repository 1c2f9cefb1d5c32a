/*
 * Precomputes a weight for every prefab that has a T component, using weight constants read from a
 * resources JSON file. The weights are keyed by the component's name, so later lookups and sums
 * need only the unit names.
 */
using UnityEngine;
using System.Collections.Generic;
using GameGenerator;

public class UnitsWeight<T> where T : HumanBase
{
    public const string unitsWeightConstFileName  = "Settings/GameGenerator/UnitWeightConst";
    WeightCalculator calc;
    Dictionary<string, float> unitsWeight = new Dictionary<string, float>();

    public UnitsWeight(GameObject[] units)
    {
        calc = new WeightCalculator(ResourcesJSonDeserializer.ReadJSonFromFile<UnitWeightConst>(unitsWeightConstFileName));
        for (int i = 0; i < units.Length;i++)
        {
            T unit = units[i].GetComponent<T>();
            MobsAbilities mobAbilities = units[i].GetComponent<MobsAbilities>();

            if (unit != null)
            {
                // Resistance is the sum of magic and physical resistance, and the cast key is the
                // ability type's name or an empty string for mobs without MobsAbilities. A
                // repeated unit name makes Add throw.
                unitsWeight.Add(unit.name, calc.GetUnitWeight(unit.originalHealth, unit.TotalResistance(HumanBase.DamageType.Magic) + unit.TotalResistance(HumanBase.DamageType.Physical), mobAbilities != null ? mobAbilities.abilityType.ToString() : string.Empty, unit.isFlying, unit.canAttackRangedTargets));
            }
        }
    }

    public float GetUnitWeight(string unitName)
    {
        // An unknown name throws KeyNotFoundException, and GetUnitsWeight passes that on.
        return unitsWeight[unitName];
    }

    public float GetUnitsWeight(string[] unitsName)
    {
        float weightCount = 0;
        for (int i = 0; i < unitsName.Length; i++)
        {
            weightCount += GetUnitWeight(unitsName[i]);
        }
        return weightCount;
    }
}
