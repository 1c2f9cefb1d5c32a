using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one serializer per type. A type nobody added a serializer for goes through
/// DefaultJsonSerializer, so the classes that the score and friend sources keep private for their
/// cache files need no registration.
/// </summary>
public class PandaSerializationAggregator : IPandaSerializationAggregator
{
	private Dictionary<Type, object> serializers_ = new Dictionary<Type, object>();

	/// <summary>
	/// A serializer added for a type that has one already replaces it.
	/// </summary>
	public void addSerializer<T>(IPandaSerializer<T> serializer)
	{
		serializers_[typeof(T)] = serializer;
	}

	public string serialize<T>(T obj) where T : class
	{
		return getSerializer<T>().serialize(obj);
	}

	public T deserialize<T>(string serialized) where T : class
	{
		return getSerializer<T>().deserialize(serialized);
	}

	/// <summary>
	/// Only reads the table, so answers handled on other threads may use the aggregator at the
	/// same time once it is set up.
	/// </summary>
	private IPandaSerializer<T> getSerializer<T>() where T : class
	{
		object serializer;
		if (serializers_.TryGetValue(typeof(T), out serializer))
		{
			return (IPandaSerializer<T>)serializer;
		}
		return new DefaultJsonSerializer<T>();
	}
}
