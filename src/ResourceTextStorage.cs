/*
 * Read-only text storage over Unity Resources, with each file name placed under basePath_. A
 * missing asset makes readTextFile return null and fileExists return false.
 */
using System;
using UnityEngine;

class ResourceTextStorage : ITextStorage
{
    private string makePath(string fileName)
    {
        return String.Format("{0}/{1}", basePath_, fileName);
    }
    
    public ResourceTextStorage(string basePath = "")
    {
        basePath_ = basePath;
    }
    
    public string readTextFile(string fileName)
    {
        var textAsset = Resources.Load(makePath(fileName)) as TextAsset;
        if(textAsset == null)
        {
            return null;
        }
        return textAsset.text;
    }

    public void writeTextFile(string fileName, string content)
    {
        // Writing is never possible here and always throws.
        throw new NotSupportedException();
    }

    public bool fileExists(string fileName)
    {
        // Existence is tested by loading the asset.
        return Resources.Load(makePath(fileName)) != null;
    }
    
    private string basePath_;
}
