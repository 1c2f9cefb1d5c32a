// Stand-in for the game's own thin Flurry analytics wrapper (its source is absent; the event names are the game's): calls are logged and dropped.
using UnityEngine;

public static class Flurry
{
	public enum FlurryEvents
	{
		LevelStart,
		DAU,
		RealMoneySpent
	}

	public static void FlurryStartSession()
	{
		Debug.Log("Flurry: session start (dropped)");
	}

	public static void FlurrySendEvent(FlurryEvents ev, string[] parameters = null)
	{
		Debug.Log("Flurry: event " + ev + (parameters != null ? " " + string.Join(",", parameters) : "") + " (dropped)");
	}
}
