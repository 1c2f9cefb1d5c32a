/*
 * Reads and writes text files under a base directory, which the constructor creates if it is
 * missing.
 */
using UnityEngine;
using System.IO;

public class WritableTextStorage : ITextStorage
{
	private string basePath_;
	
	public WritableTextStorage (string basePath)
	{
		basePath_ = basePath;
		Directory.CreateDirectory(basePath_);
	}
	
	string makeFilePath(string fileName)
	{
		// A rooted fileName replaces the base path entirely, as Path.Combine does.
		return Path.Combine(basePath_, fileName);
	}
	
	#region ITextStorage implementation
	public string readTextFile (string fileName)
	{
		// Throws if the file does not exist; check fileExists first.
		return File.ReadAllText(makeFilePath(fileName));
	}

	public void writeTextFile (string fileName, string content)
	{
		File.WriteAllText(makeFilePath(fileName), content);
	}

	public bool fileExists (string fileName)
	{
		return File.Exists(makeFilePath(fileName));
	}
	#endregion
}
