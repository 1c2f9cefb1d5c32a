using UnityEngine;

/// <summary>
/// Keeps user photos on disk.
/// </summary>
public interface IPhotoSaver
{
	void SavePhotoOnDisk(Texture2D photo, string name);
	Texture2D LoadFromDisk(string userId);
}
