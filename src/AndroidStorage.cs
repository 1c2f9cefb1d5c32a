/*
 * Checks for and reads bundled files on Android. Each name gets an "assets/" prefix and is looked
 * up inside the archive at Application.dataPath through the Utils zip helpers.
 */
using UnityEngine;

public class AndroidStorage : IStorage
{
    private string makePath(string fileName)
    {
        return "assets/" + fileName;
    }
    
    public AndroidStorage()
    {
        dataPath_ = Application.dataPath;
    }
    
    public byte[] readFile(string fileName)
    {
        var result = Utils.readFileFromZip(dataPath_,  makePath(fileName));
        return result;
    }
    
    public bool fileExists(string fileName)
    {
        return Utils.fileExistsInZipFile(dataPath_, makePath(fileName));
    }
    
    private string dataPath_;
}
