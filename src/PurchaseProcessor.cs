/// <summary>
/// Grants what a bought or restored stand sells: a souls stand's souls to the selected profile (a
/// region stand's souls are its price in souls) and its regions to the bought regions, then saves.
/// Souls are consumed when bought, so a restore grants only the regions.
/// </summary>
public class PurchaseProcessor
{
	public void ProceedPurchase(ShopStand stand, bool isRestore)
	{
		// The shop passes null for a product id that matches no stand.
		if (stand == null)
		{
			return;
		}

		if (!isRestore && stand.type == StandType.Souls && stand.souls > 0)
		{
			StatisticsController.instance.Souls += stand.souls;
			stat_SoulGain(stand.souls);
		}

		var buyingRegions = StatisticsController.instance.sharedData.BuyingRegions;
		foreach (var region in stand.regions)
		{
			if (!buyingRegions.Contains(region))
			{
				buyingRegions.Add(region);
			}
		}

		StatisticsController.instance.saveStorage();
	}

	protected virtual void stat_SoulGain(int amount)
	{
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGain, amount);
		StatisticsController.instance.addOtherCounter(StatisticsController.Counters.SoulGainForInApp, amount);
	}
}
