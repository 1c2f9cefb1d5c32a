using System.Collections.Generic;

/// <summary>
/// Builds the aggregator the game's services are given, with a JSON serializer for each of the
/// public types they read or write through it.
/// </summary>
public class DefaultPandaSerializationAggregatorFactory
{
	public IPandaSerializationAggregator create()
	{
		var aggregator = new PandaSerializationAggregator();
		// answers of the game server (PandaService, GoogleVerifyPaymentSender)
		aggregator.addSerializer<PandaService.TopScores>(new DefaultJsonSerializer<PandaService.TopScores>());
		aggregator.addSerializer<Leaders>(new DefaultJsonSerializer<Leaders>());
		aggregator.addSerializer<AndroidPurchaseData>(new DefaultJsonSerializer<AndroidPurchaseData>());
		// remote settings (ServicesConfigLoader)
		aggregator.addSerializer<ServicesConfig>(new DefaultJsonSerializer<ServicesConfig>());
		// leaderboard ids (GameServiceSource)
		aggregator.addSerializer<Dictionary<string, string>>(new DefaultJsonSerializer<Dictionary<string, string>>());
		// level generator parameter files (TheGame.gameGeneratorParameters)
		aggregator.addSerializer<IEnumerable<GameGenerator.Unit>>(new DefaultJsonSerializer<IEnumerable<GameGenerator.Unit>>());
		aggregator.addSerializer<IEnumerable<GameGenerator.Wave>>(new DefaultJsonSerializer<IEnumerable<GameGenerator.Wave>>());
		return aggregator;
	}
}
