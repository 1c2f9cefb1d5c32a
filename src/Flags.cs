/*
 * Reads the "flags" text resource once, on first access to instance, and turns each non-empty line
 * into a GameFlags bit. checkFlag tests bits and getFlags names the set.
 */
using System;
using UnityEngine;

public class Flags
{
	[Flags]
	public enum GameFlags
	{
	    statistics      = (1 << 0), 
		debugmenu       = (1 << 1), 
		cleardata       = (1 << 2), 
		limittime       = (1 << 3), 
		free            = (1 << 4), 
		shareware       = (1 << 5), 
		halloween       = (1 << 6), 
	}
	
	const string flagFileName = "flags";
	
	static private Flags instance_ = null;
	
	int currentFlags = -1;
	
	private Flags()
	{
		parseFlags ();
	}
	
	public static Flags instance
	{
		get{
			if (instance_ == null)
				instance_ = new Flags();

			return instance_;
		}
	}

	void parseFlags ()
	{
		// With no resource, every flag stays off.
		currentFlags = 0;
		object temp = null;
		TextAsset asset = Resources.Load (Flags.flagFileName) as TextAsset;
		if (asset != null) {
			string[] splitted = asset.text.Split (new char[]{'\n'}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string flag in splitted) {
				
				// Enum.Parse throws on a line that names no GameFlags member.
				temp = Enum.Parse (typeof(GameFlags), flag);
				if (temp != null) {
					// Bits are added, so a repeated line counts twice; for example "free" twice
					// gives 32, which reads as shareware.
					currentFlags += (int)temp;
				}
			}	
		}
	}
	
	public bool checkFlag(GameFlags flagName)
	{
		// True only when every bit of flagName is set.
		return ((currentFlags & (int)flagName) == (int)flagName);
	}
	
	public string getFlags ()
	{
		return ((GameFlags)currentFlags).ToString ();
	}
}
