/*
 * Produces BuildConfiguration objects from built-in defaults, JSON text, a Resources text asset or
 * a file on disk. Both loaders return null when their source is missing, and otherwise pass the
 * text to parseFromJson.
 */
using UnityEngine;
using JsonFx.Json;
using System.IO;

public class BuildConfigurationManager
{
	public BuildConfiguration defaultConfiguration
	{
		get
		{
			// A fresh object is built on every read, so callers may change it without affecting
			// later reads.
			var result = new BuildConfiguration() {
				bundle = "ru.peltelix.LittleBitEvil",
				pandaServer = "littlebitevil.dev.peltelix.example",
				gameType = "paid"
			};
			return result;
		}
	}

	public BuildConfiguration parseFromJson(string json)
	{
		return JsonReader.Deserialize<BuildConfiguration>(json);
	}

	public BuildConfiguration readFromResources(string resourceName)
	{
		var t = Resources.Load(resourceName, typeof(TextAsset)) as TextAsset;
		if (t == null) return null;

		return parseFromJson(t.text);
	}
	
	public BuildConfiguration readFromFile(string fileName)
	{
		if (!File.Exists(fileName)) return null;

		var t = File.ReadAllText(fileName);

		return parseFromJson(t);
	}
}
