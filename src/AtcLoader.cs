/*
 * Reads ATC texture data from storage and hands it to a native plugin that writes it into an
 * existing texture.
 */
using System;
using UnityEngine;

public class AtcLoader : CompressedTextureLoader
{
	[System.Runtime.InteropServices.DllImport("atcTexturePlugin")]
	private static extern uint atcReplaceTexture(int textureName, IntPtr buffer, int length);

	public AtcLoader(IStorage storage) : base(storage)
	{
	}

	public override byte[] loadData(string materialName, int size)
	{
		// Example: size 2 and material "units" give "atlases/x2/units.atc".
		string path = string.Format("atlases/x{0}/{1}.atc", size, materialName);
		return storage_.readFile(path);
	}

	protected override uint replaceTexture(int textureName, IntPtr buffer, int length)
	{
		return atcReplaceTexture(textureName, buffer, length);
	}
}
