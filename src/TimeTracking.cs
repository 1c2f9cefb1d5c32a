/*
 * Adds play time to the TimeSpendCommon counter and sends session start and end events through a
 * lazily created singleton GameObject. After a half-second delay it writes elapsed time every 60
 * seconds, flushes time and ends the session on pause, and starts a new session on resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeTracking : MonoBehaviour {
	
	const string timeTrackingPath = "TimeTracking";
	
	static DateTime sessionStartTime = DateTime.Now; 
	private static TimeTracking instance_;	
    public static TimeTracking instance
    {
        get
        {
			if (instance_==null)
			{
				GameObject lightObj = new GameObject(timeTrackingPath);
				instance_ = lightObj.AddComponent<TimeTracking> ();
			}
			return instance_;
		}
	}
	
	/// <summary>
	/// Static, so it keeps its value if the component is recreated; its default value marks that no
	/// session start has been sent yet.
	/// </summary>
	static DateTime lastTime;
	bool timerEnabled;
	
	void Start()
	{
		StartCoroutine( lateStart() );
	}
	
	System.Collections.IEnumerator lateStart()
	{
		yield return new WaitForSeconds(0.5F);
		timerEnabled = true;
		if (lastTime == default(DateTime))
		{
			lastTime = DateTime.Now;
			OnlineStat_SessionStart ();
		}
		StartCoroutine( startTimer() );
	}
	
	System.Collections.IEnumerator startTimer()
	{
		while(true)
		{
			if(timerEnabled)
			{
				WriteTime();
			}
			
			yield return new WaitForSeconds(60);
		}
	}
	
	void WriteTime()
	{
		// Whole seconds since the previous write with the fraction dropped: 60.7 seconds adds 60,
		// and lastTime is then reset so each interval is counted once.
		stat_timeSpent ((int)(DateTime.Now - lastTime).TotalSeconds);
		lastTime = DateTime.Now;
	}
	
	void OnApplicationPause(bool pause)
	{
		if ( pause )
		{
			WriteTime();
			// Session length is whole minutes since the last session start, grouped by
			// StatEvent.groupTime before sending.
			OnlineStat_SessionEnd ((int)(DateTime.Now - sessionStartTime).TotalMinutes);
			StatisticsController.instance.saveStorage();
			timerEnabled = false;
		}
		else
		{
			lastTime = DateTime.Now;
			sessionStartTime = DateTime.Now;
			OnlineStat_SessionStart ();
			timerEnabled = true;
		}
	}
	
	void OnDestroy()
    {
		timerEnabled = false;
		WriteTime();
    }

	public void createTimer()
	{
		
	}
	
	#region stats
	protected virtual void stat_timeSpent(int time)
	{
		// Zero or negative intervals are not added.
		if (time > 0)
		{
            StatisticsController.instance.addOtherCounter(StatisticsController.Counters.TimeSpendCommon, time);
        }
	}
	
	protected virtual void OnlineStat_SessionStart()
	{
		StatEvent statEvent = new StatEvent("session.start");
		statEvent.sendAsynth = false;
		Stat.instance.sendEvent (statEvent);
	}
	
	
	protected virtual void OnlineStat_SessionEnd(int time)
	{
		StatEvent statEvent = new StatEvent("session.end", -1, StatEvent.groupTime(time));
		statEvent.sendAsynth = false;
		Stat.instance.sendEvent (statEvent);
	}
	#endregion
}
