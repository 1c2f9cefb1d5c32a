/// <summary>
/// Turns one type into a string and back.
/// </summary>
public interface IPandaSerializer<T>
{
	string serialize(T objectToSerialize);
	T deserialize(string serializedObject);
}
