/*
 * Base for format loaders: subclasses supply the file read and a native call that fills an
 * existing texture from a raw buffer.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public abstract class CompressedTextureLoader : ICompressedTextureLoader
{
	protected IStorage storage_;

	public CompressedTextureLoader(IStorage storage)
	{
		storage_ = storage;
	}

	public virtual void replaceTexture(Material material, byte[] textureData)
	{
		int textureName = material.mainTexture.GetNativeTextureID();
		// The array is pinned so its address stays valid while native code reads it; the handle is
		// freed right after the call.
		GCHandle data = GCHandle.Alloc(textureData, GCHandleType.Pinned);
		IntPtr dataPtr = data.AddrOfPinnedObject();
		replaceTexture(textureName, dataPtr, textureData.Length);
		data.Free();
	}

	protected abstract uint replaceTexture(int textureName, IntPtr buffer, int length);

	/// <summary>
	/// The default returns null, which asyncLoadTask reports as a texture that can't be loaded.
	/// </summary>
	public virtual byte[] loadData(string materialName, int size)
	{
		return null;
	}
}
