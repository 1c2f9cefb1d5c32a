/*
 * Defers callbacks until a due time read from the injected clock. schedule stores each callback
 * with its parameter and due time under a lock, and tickTack, called repeatedly by the game,
 * collects every due task and runs it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameScheduler : IScheduler
{
	private class Task 
	{
		
		public Action<object> method { get; set; }
		public DateTime timeToExecute{ get; set; }
		public object parameter { get; set; }
	}
	
	private IPlatformTime platformTime_;
	private List<Task> tasks_ = new List<Task>();
	
	
	public GameScheduler(IPlatformTime platformTime)
	{
		platformTime_ = platformTime;	
	}
	
	public void schedule(int millisecondsFromNow, Action<object> method, object parameter)
	{
		Task task = new Task{method = method, parameter = parameter, timeToExecute = platformTime_.now + TimeSpan.FromMilliseconds(millisecondsFromNow)};
		
		lock ( tasks_ )
		{
			tasks_.Add(task);
		}
	}
	
	public void tickTack()
	{		
		if ( tasks_.Count == 0)
			return;
		
		List<Task> tasksToExecute = new List<Task>();
		
		lock ( tasks_ )
		{
			// Removing at i without incrementing keeps the following task, which shifts into slot
			// i, from being skipped.
			for (int i = 0; i < tasks_.Count;)
			{
				Task t = tasks_[i];
			
				if ( t.timeToExecute <= platformTime_.now)
				{
					tasksToExecute.Add(t);
					tasks_.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}
		
		// Callbacks run after the lock is released, so any task they schedule lands in tasks_ and
		// waits for a later tick.
		foreach ( Task t in tasksToExecute )
		{
			t.method(t.parameter);
		}
	}
}
