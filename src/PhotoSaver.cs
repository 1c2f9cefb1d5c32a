/*
 * Stores photos as PNG files named by user id under Application.persistentDataPath and reads them
 * back into textures.
 */
using UnityEngine;
using System.IO;

public class PhotoSaver : IPhotoSaver
{
    private const int texWidth = 200;
    private const int texHeight = 200;

    public void SavePhotoOnDisk(Texture2D photo, string name)
    {
        string fileName = getImagePath(name);
        try
        {
            File.WriteAllBytes(fileName, photo.EncodeToPNG());
        }
        catch { }
    }

    public Texture2D LoadFromDisk(string userId)
    {
        string fileName = getImagePath(userId);
        // The 200x200 size is only initial; LoadImage resizes the texture to the stored image.
        Texture2D tex = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        byte[] filedata = null;
        try
        {
            filedata = File.ReadAllBytes(fileName);
            tex.LoadImage(filedata);
        }
        catch
        {
            // A read exception, such as a missing file, yields null so the caller can treat the
            // photo as unavailable.
            tex = null;
        }
        return tex;
    }

    private string getImagePath(string fileName)
    {
        return string.Format("{0}/{1}.png", Application.persistentDataPath, fileName);
    }
}
