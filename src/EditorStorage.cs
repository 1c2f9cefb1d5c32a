/*
 * Checks for and reads files from the StreamingAssets folder under Application.dataPath on local
 * disk. readFile returns null for a missing file rather than throwing.
 */
using System.IO;

public class EditorStorage : IStorage
{
    private string makePath(string fileName)
    {
        return Path.Combine(dataPath_, "StreamingAssets/" + fileName);
    }

    public EditorStorage()
    {
        dataPath_ = UnityEngine.Application.dataPath;
    }

    public byte[] readFile(string fileName)
    {
        var filePath = makePath(fileName);
        if (! File.Exists(filePath))
            return null;

        var bytes = File.ReadAllBytes(filePath);
        return bytes;
    }

    public bool fileExists(string fileName)
    {
        return File.Exists(makePath(fileName));
    }

    private string dataPath_;
}
