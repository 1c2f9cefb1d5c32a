/*
 * Checks for and reads files from the Raw folder under Application.dataPath on iOS. readFile
 * returns null for a missing file rather than throwing.
 */
using System.IO;

public class IosStorage : IStorage
{
    private string makePath(string fileName)
    {
        return Path.Combine(dataPath_, "Raw/" + fileName);
    }

    public IosStorage()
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
