/*
 * Ensures a ProfileWatcher component exists, reusing a GameObject named ProfileWatcher if one is
 * found or creating it, and caches it in a static field.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProfileWatcher : MonoBehaviour {

	static ProfileWatcher instance_;

	public static void addProfileWatcher()
	{
		if (!instance_)
		{
			var go = GameObject.Find ("ProfileWatcher");
			if (go == null)
				go = new GameObject ("ProfileWatcher", typeof (ProfileWatcher));
			instance_ = go.GetComponent <ProfileWatcher> ();
		}
	}
	
	bool cloudProfilePredicate (ValrorioProfile profile, string syncId)
	{
		if (profile == null)
		{
			return false;
		}
		return false;
	}
	
	void keyValueChanged (List <string> keys)
	{

	}
}
