/// <summary>
/// Computes the float weight of one of the level generator's unit groups.
/// </summary>
public interface IUnitGroupCalculator
{
	float weightCalculator(GameGenerator.UnitGroup unitGroup);
}
