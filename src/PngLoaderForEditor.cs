/*
 * Reads PNGs from the project's asset folders, ignoring the size argument.
 */
using UnityEngine;
using System.IO;

public class PngLoaderForEditor : PngLoader
{
	string dataPath_;

	public PngLoaderForEditor(IStorage storage)
		: base(storage)
	{
		dataPath_ = Application.dataPath;
	}

	public override byte[] loadData(string materialName, int size)
	{
		string path = Path.Combine(dataPath_, string.Format(@"DevAtlases/{0}.png", materialName));
		// DevAtlases is tried first, then DevOpaqueTextures; if neither exists, ReadAllBytes
		// throws and the caller's catch logs the failure.
		if (!File.Exists(path))
		{
			path = Path.Combine(dataPath_, string.Format(@"DevOpaqueTextures/{0}.png", materialName));
			if (!File.Exists(path))
			{
				Debug.Log(string.Format("Texture with name {0} not found", path));
			}
		}
		return File.ReadAllBytes(path);
	}
}
