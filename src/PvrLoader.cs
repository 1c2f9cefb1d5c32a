/*
 * Reads PVR texture data from storage and hands it to a native plugin that fills an existing
 * texture.
 */
using System;
using UnityEngine;

public class PvrLoader : CompressedTextureLoader
{
	[System.Runtime.InteropServices.DllImport("pvrTexturePlugin")]
	private static extern uint pvrReplaceTexture(int textureName, IntPtr buffer, int length);

	public PvrLoader(IStorage storage) : base(storage)
	{
	}
	
	public override byte[] loadData(string materialName, int size)
	{
		// Example: size 2 and material "units" give "atlases/x2/units.pvr".
		string path = string.Format("atlases/x{0}/{1}.pvr", size, materialName);
		return storage_.readFile(path);
	}

	protected override uint replaceTexture(int textureName, IntPtr buffer, int length)
	{
		return pvrReplaceTexture(textureName, buffer, length);
	}
}
