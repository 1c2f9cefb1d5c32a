/// <summary>
/// Serializes objects of any type through the serializer kept for that type.
/// </summary>
public interface IPandaSerializationAggregator
{
	void addSerializer<T>(IPandaSerializer<T> serializer);
	string serialize<T>(T obj) where T : class;
	T deserialize<T>(string serialized) where T : class;
}
