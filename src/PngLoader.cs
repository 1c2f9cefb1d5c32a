/*
 * Loads PNG files and decodes them with Unity's Texture2D.LoadImage instead of a native plugin,
 * replacing the material's texture object.
 */
using System;
using UnityEngine;

public class PngLoader : CompressedTextureLoader
{
	public PngLoader(IStorage storage) : base(storage)
	{
	}

	public override byte[] loadData(string materialName, int size)
	{
		string path = string.Format("atlases/x{0}/{1}.png", size, materialName);
		return storage_.readFile(path);
	}

	public override void replaceTexture(Material material, byte[] textureData)
	{
		// LoadImage resizes the texture to the image's own dimensions, so the starting 4x4 size
		// does not matter.
		Texture2D texture =  new Texture2D(4, 4, TextureFormat.ARGB32, false);
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.filterMode = FilterMode.Bilinear;
		texture.name = material.name;
		bool result = texture.LoadImage(textureData);
		// The old texture is destroyed only after a successful decode; on failure the material
		// keeps its current texture.
		if (result)
		{
			Texture currentTexture = material.mainTexture;
			material.mainTexture = texture;
			if (currentTexture != null)
				UnityEngine.Object.Destroy(currentTexture);
		}
		else
		{
			Debug.LogError("Can't load texture for material: " + material.name);
		}
	}

	/// <summary>
	/// Not reached through this class's override of replaceTexture, which decodes in managed code.
	/// </summary>
	protected override uint replaceTexture(int textureName, IntPtr buffer, int length)
	{
		return 0;
	}
}
