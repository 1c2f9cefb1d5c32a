/// <summary>
/// Adjusts a requested texture size to the device's texture quality.
/// </summary>
public interface ITextureQualityManager
{
	int correctTextureSize(int textureSize);
}
