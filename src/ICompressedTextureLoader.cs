using UnityEngine;

/// <summary>
/// Reads compressed texture data for a material and puts it into the material's texture.
/// </summary>
public interface ICompressedTextureLoader
{
	byte[] loadData(string materialName, int size);
	void replaceTexture(Material material, byte[] textureData);
}
