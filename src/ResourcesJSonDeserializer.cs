/*
 * JsonFx helpers to parse JSON from text or from a Resources TextAsset, and to serialize any
 * object.
 */
using UnityEngine;

public static class ResourcesJSonDeserializer
{
    public static T ReadJSonFromText<T>(string text)
    {
        return JsonFx.Json.JsonReader.Deserialize<T>(text);
    }
    
    public static T ReadJSonFromFile<T>(string path)
    {
        TextAsset text = Resources.Load<TextAsset>(path);

        T ret = ReadJSonFromText<T>(text.text);
        // The TextAsset is released once parsed; only the deserialized result is kept.
        Resources.UnloadAsset(text);

        return ret;
    }

    public static string Serialize(object obj)
    {
        return JsonFx.Json.JsonWriter.Serialize(obj);
    }
}
