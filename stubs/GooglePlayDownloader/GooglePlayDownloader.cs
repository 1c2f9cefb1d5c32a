// Stand-in for the Google Play OBB downloader plug-in: the main expansion file is present (a file under Application.persistentDataPath).
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	// The expansion folder, holding the main expansion file (created empty when missing, as an installed game has it).
	public static string GetExpansionFilePath()
	{
		string folder = Path.Combine(Application.persistentDataPath, "obb");
		Directory.CreateDirectory(folder);
		string main = Path.Combine(folder, "main.obb");
		if (!File.Exists(main)) File.WriteAllBytes(main, new byte[0]);
		return folder;
	}

	// The main expansion file in that folder, or null when it is not there.
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if (string.IsNullOrEmpty(expansionFilePath)) return null;
		string main = Path.Combine(expansionFilePath, "main.obb");
		return File.Exists(main) ? main : null;
	}

	// Nothing to download.
	public static void FetchOBB() { }
}
