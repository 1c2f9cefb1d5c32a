// Stand-in for the AppsFlyer install-tracking plug-in: calls are logged and dropped.
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer: key set (dropped)");
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer: app launch (dropped)");
	}
}
