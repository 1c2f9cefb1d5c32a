/*
 * A min–max damage span, serialized so it can be edited in the inspector. Its implicit conversions
 * to float and int roll a fresh random value on every use, so the same range read twice can give
 * different numbers. The * and + operators return new ranges and leave the original unchanged.
 */
using UnityEngine;

[System.Serializable]
public class DamageRange
{
    public float min;
    public float max;

    public DamageRange() { }

    public DamageRange(DamageRange damageRange)
    {
        min = damageRange.min;
        max = damageRange.max;
    }

    public DamageRange(int minDamage, int maxDamage)
    {
        min = minDamage;
        max = maxDamage;
    }

    public DamageRange(float minDamage, float maxDamage)
    {
        min = minDamage;
        max = maxDamage;
    }

    public float getRandom()
    {
        // The float overload of Random.Range can return either bound.
        return Random.Range(min, max);
    }

    public override string ToString()
    {
        // Both bounds round up for display; 2.1 to 4.0 shows "3 - 4".
        return string.Format("{0} - {1}", Mathf.CeilToInt(min), Mathf.CeilToInt(max));
    }

    public static implicit operator float(DamageRange range)
    {
        return range.getRandom();
    }

    public static implicit operator int(DamageRange range)
    {
        // Truncates the rolled value, so 4.9 becomes 4.
        return (int)range.getRandom();
    }

    public static DamageRange operator *(DamageRange op1, float op2)
    {
        return new DamageRange(op1.min * op2, op1.max * op2);
    }

    public static DamageRange operator +(DamageRange op1, float op2)
    {
        return new DamageRange(op1.min + op2, op1.max + op2);
    }
}
