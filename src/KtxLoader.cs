/*
 * Reads KTX texture data from storage and hands it to a native plugin that fills an existing
 * texture.
 */
using System;
using UnityEngine;

public class KtxLoader : CompressedTextureLoader
{
	[System.Runtime.InteropServices.DllImport("ktxTexturePlugin")]
	private static extern uint ktxReplaceTexture(int textureName, IntPtr buffer, int length);
	
	public KtxLoader(IStorage storage) : base(storage)
	{
	}
	
	public override byte[] loadData(string materialName, int size)
	{
		// Example: size 2 and material "units" give "atlases/x2/units.ktx".
		string path = string.Format("atlases/x{0}/{1}.ktx", size, materialName);
		return storage_.readFile(path);
	}

	protected override uint replaceTexture(int textureName, IntPtr buffer, int length)
	{
		return ktxReplaceTexture(textureName, buffer, length);
	}
}
