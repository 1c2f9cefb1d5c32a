using System;

/// <summary>
/// Delayed calls; tickTack runs those that are due.
/// </summary>
public interface IScheduler
{
	void schedule(int millisecondsFromNow, Action<object> method, object parameter);
	void tickTack();
}
