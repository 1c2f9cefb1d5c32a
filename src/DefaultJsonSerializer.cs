/*
 * Turns objects of a reference type into JSON with JsonFx and back. A JsonDeserializationException
 * is swallowed and null is returned instead.
 */
using JsonFx.Json;

internal class DefaultJsonSerializer<T> : IPandaSerializer<T> where T :class
{
    public string serialize(T objectToSerialize)
    {
        return JsonWriter.Serialize(objectToSerialize);
    }

    public T deserialize(string serializedObject)
    {
        try
        {
            return JsonReader.Deserialize<T>(serializedObject);
        }
        catch(JsonDeserializationException)
        {
        }

        return null;
    }
}
