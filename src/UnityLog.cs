/*
 * Sends ILog messages to the Unity console as normal entries or errors.
 */
using UnityEngine;

class UnityLog : ILog {
	public UnityLog()
	{
	}
	
	#region ILog implementation
	public void Log (string message)
	{
		Debug.Log(message);
	}

	public void LogError (string message)
	{
		Debug.LogError(message);
	}
	#endregion
}
