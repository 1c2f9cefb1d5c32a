/*
 * Builds a PandaService from an HTTP client, the game's build configuration, platform and logging
 * helpers, and the game scheduler. It also builds a serialization aggregator that adds a custom
 * reader for payment verification responses.
 */
using System;

using JsonFx;
using JsonFx.Json;

public class PandaServiceFactory
{
	private class PaymentVerificationResponseSerializer : IPandaSerializer<PaymentVerificationResponse>
	{
		public string serialize(PaymentVerificationResponse objectToSerialize)
		{
			return JsonFx.Json.JsonWriter.Serialize(objectToSerialize);
		}

		public PaymentVerificationResponse deserialize(string serializedObject)
		{
			try
			{
				var tmp = JsonFx.Json.JsonReader.Deserialize<PaymentVerificationResponse>(serializedObject);
				// The data field holds nested JSON text, so it is parsed a second time into
				// dataObject; null or empty data leaves dataObject untouched.
				if (!String.IsNullOrEmpty(tmp.data))
				{
					tmp.dataObject = JsonFx.Json.JsonReader.Deserialize<PaymentVerificationData>(tmp.data);
				}
				return tmp;
			}
			catch (JsonDeserializationException)
			{

			}
			// Malformed JSON yields null rather than an exception, so callers must handle a null
			// response.
			return null;
		}
	}

	public PandaService create()
	{
		var serializator = createSerializer();

		AsyncHttpClient httpClient = new AsyncHttpClient();
		BuildConfiguration buildConfiguration = TheGame.buildConfiguration;
		PlatformStuff platformStuff = new PlatformStuff();
		UnityLog log = new UnityLog();
        PandaService pandaService = new PandaService(httpClient, buildConfiguration, serializator, platformStuff, log, TheGame.scheduler);
		return pandaService;
	}

	public static IPandaSerializationAggregator createSerializer()
	{
		var factory = new DefaultPandaSerializationAggregatorFactory();
		var serialization = factory.create();
		// The custom serializer is added on top of the default set produced by the aggregator
		// factory.
		serialization.addSerializer(new PaymentVerificationResponseSerializer());
		return serialization;
	}

	private BuildConfiguration createBuildConfiguration()
	{
		BuildConfiguration buildConfiguration = new BuildConfiguration() { pandaServer = "gameserver.dev.example", gameType = "free" };
		return buildConfiguration;
	}
}
