/*
 * Runs a one-shot timeout on its own GameObject: timing starts in Start, Update fires timeoutEvent
 * once at least timeoutSeconds of UTC wall-clock time have passed, then the timer stops.
 */
using UnityEngine;
using System;

public class WatchDog : MonoBehaviour, IWatchDog 
{
	
	public int timeoutSeconds;
	DateTime? _startTime;
	
	#region IWatchDog implementation
	public System.Action timeoutEvent { get; set; }
	#endregion
	
	public static WatchDog create(int timeoutSeconds, System.Action timeoutEvent)
	{
		GameObject obj = new GameObject("WatchDog", typeof(WatchDog));
		WatchDog watchDog = obj.GetComponent<WatchDog>();
		watchDog.timeoutSeconds = timeoutSeconds;
		watchDog.timeoutEvent = timeoutEvent;
		
		return watchDog;
	}
	
	public void disable()
	{
		_startTime = null;
	}

	void Start () 
	{
		_startTime = DateTime.UtcNow;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Calling disable before Start runs has no lasting effect, since Start sets the start time
		// afterwards.
		if (_startTime == null)
			return;
		
		var curTime = DateTime.UtcNow;
		if ((curTime - _startTime.Value).TotalSeconds < timeoutSeconds)
			return;
		
		// Disabled before invoking, so the event fires once; the GameObject is not destroyed.
		disable();
		
		if (timeoutEvent != null)
			timeoutEvent();
	}
}
