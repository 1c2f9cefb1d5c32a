/*
 * Reads DXT3 texture data from storage and hands it to a native plugin that fills an existing
 * texture.
 */
using System;
using UnityEngine;

public class DxtLoader : CompressedTextureLoader
{
	[System.Runtime.InteropServices.DllImport("dxtTexturePlugin")]
	private static extern uint dxtReplaceTexture(int textureName, IntPtr buffer, int length);
	
	public DxtLoader(IStorage storage) : base(storage)
	{
	}
	
	public override byte[] loadData(string materialName, int size)
	{
		// Example: size 2 and material "units" give "atlases/x2/units.dxt3".
		string path = string.Format("atlases/x{0}/{1}.dxt3", size, materialName);
		return storage_.readFile(path);
	}

	protected override uint replaceTexture(int textureName, IntPtr buffer, int length)
	{
		return dxtReplaceTexture(textureName, buffer, length);
	}
}
