/*
 * Runs queued work on a background thread and hands each result callback back through
 * HomeThreadHelper. The executeAsyncTask overloads wrap the caller's delegates in an AsyncTask and
 * enqueue it under a lock on queue_. The worker polls that queue, dequeues under the same lock and
 * runs taskMethod, then passes resultMethod to HomeThreadHelper.execute.
 */
using UnityEngine;
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

public class AsyncTaskQueue 
{
	class AsyncTask
	{
		public Action<object> taskMethod{ get; set; }
		public object taskParameters{ get; set; }
		public Action<object> resultMethod{ get; set; }
		public object resultParameters{ get; set; }

		public AsyncTask Call()
		{
			taskMethod(taskParameters);
			return this;
		}

		public void onTaskDone()
		{
			if(resultMethod != null)
				resultMethod(resultParameters);
		}

	}
	
	private bool itIsTimeToGo_ = false;
	private Queue<AsyncTask> queue_ = new Queue<AsyncTask>();
	
	public AsyncTaskQueue()
	{
		// Each instance starts its own worker thread, and the loop below checks itIsTimeToGo_,
		// which nothing sets.
		Thread newThread = new Thread(worker);
		newThread.IsBackground = true;
		newThread.Start();
	}
	
	void worker(object parameters)
	{
		while(!itIsTimeToGo_)
		{
			// This unlocked check only skips the lock when the queue looks empty; Count is read
			// again under the lock because executeAsyncTask enqueues from other threads.
			if(queue_.Count > 0)
			{
				AsyncTask task = null;
				lock(queue_)
				{
					if(queue_.Count > 0)
					{
						task = queue_.Dequeue();
					}
				}
				if(task != null)
				{
					try
					{
						if(task.taskMethod != null)
							task.taskMethod(task.taskParameters);
						// The result callback is queued only after taskMethod returns, so it sees that
						// task's work. An exception in taskMethod is logged and its callback is skipped.
						if(task.resultMethod != null)
							HomeThreadHelper.execute(task.resultMethod, task.resultParameters);
					}
					catch(Exception e)
					{
						Debug.LogException(e);
					}
				}
				
			}
			
			// The worker sleeps after each pass so an empty queue does not spin, and it runs at
			// most one task per pass.
			Thread.Sleep(1);
		}
	}
	
	/// <summary>
	/// Wraps each Action in a lambda that ignores its object argument, with null parameters.
	/// </summary>
	public void executeAsyncTask(Action taskMethod, Action resultMethod )
	{
		executeAsyncTask((object o)=>{ taskMethod(); },
		                 null,
		                 (object o)=>{ resultMethod(); },
		                 null );
	}
	
	/// <summary>
	/// With no result callback, the worker queues nothing once the task finishes.
	/// </summary>
	public void executeAsyncTask(Action<object> taskMethod, object taskParameters)
	{
		executeAsyncTask(taskMethod, taskParameters, null, null);
	}
	
	public void executeAsyncTask(Action<object> taskMethod, object taskParameters,
	                             Action<object>resultMethod, object resultParameters)
	{
		AsyncTask task = new AsyncTask();
		task.taskMethod = taskMethod;
		task.taskParameters = taskParameters;
		task.resultMethod = resultMethod;
		task.resultParameters = resultParameters;
		
		// Uses the same lock as the worker's dequeue.
		lock(queue_)
		{
			queue_.Enqueue(task);
		}
	}


}
