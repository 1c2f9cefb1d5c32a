// Stand-in for JsonFx.NET v1 (namespace JsonFx.Json): JsonReader/JsonWriter over Newtonsoft.Json 13.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	// Leaves the marked field or property out of both reading and writing.
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute
	{
	}

	// Thrown for malformed JSON or JSON that does not fit the requested type.
	public class JsonDeserializationException : Exception
	{
		public JsonDeserializationException(string message, Exception inner) : base(message, inner) { }
	}

	// Public instance fields and readable properties (inherited ones too), less [JsonIgnore] members;
	// enums by name (numbers accepted on read); members missing from the JSON keep the values the
	// constructor gave them, while collections present in the JSON replace the constructor's ones.
	static class JsonSettings
	{
		class Resolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
					property.Ignored = true;
				return property;
			}
		}

		public static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new Resolver(),
			Converters = { new StringEnumConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			DateParseHandling = DateParseHandling.None,
			DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
			MissingMemberHandling = MissingMemberHandling.Ignore,
		};
	}

	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			try
			{
				return JsonConvert.DeserializeObject<T>(value, JsonSettings.settings);
			}
			catch (JsonException e)
			{
				throw new JsonDeserializationException(e.Message, e);
			}
		}
	}

	public class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, JsonSettings.settings);
		}
	}
}
