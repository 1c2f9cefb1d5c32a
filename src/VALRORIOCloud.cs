/*
 * A lazily created shared instance whose storage operations have no effect. Key and file checks
 * report false, reads return null, listings are empty, writes and deletes report false, and
 * removals do nothing. documentStoreUpdatedEvent is not raised anywhere in this class.
 */
using System;
using System.Collections.Generic;

public class VALRORIOCloud
{
	private static VALRORIOCloud instance_ = null;

	public event Action<List<string>> documentStoreUpdatedEvent;

	public VALRORIOCloud()
	{
	}

	public static VALRORIOCloud instance
	{
		get
		{
			// The public constructor also allows other instances besides this shared one.
			if (instance_ == null) {
				instance_ = new VALRORIOCloud();
			}
			return instance_;	
		}
	}

	public void removeObjectForKey(string key)
	{
	}

	public bool hasKey(string key)
	{
		return false;
	}

	public string stringForKey(string key)
	{
		return null;
	}

	public List<string> allKeys()
	{
		return new List<string>();
	}

	public void removeAll()
	{	
	}

	public void setString(string key, string value)
	{
	}

	public bool exists (string file)
	{
		return false;
	}
	
	public bool delete (string file)
	{
		return false;
	}
	
	public bool writeAllText (string file, string text)
	{
		return false;
	}
	
	public string readAllText (string file)
	{
		return null;
	}
	
	public string[] listAllFiles ()
	{
		return new string[0];
	}	

	public bool isFileInCloud(string fileName)
	{
		return false;
	}

	public bool isFileDownloaded(string fileName)
	{
		return false;
	}	

	public bool isCloudRealyAvailable()
	{
		return false;
	}
}
