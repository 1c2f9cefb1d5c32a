/*
 * Runs callbacks on Unity's main thread. Any thread may call the static execute methods, which
 * enqueue under a lock on the shared static queue. Each Update of an instance dequeues and runs at
 * most one callback, outside the lock.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HomeThreadHelper : MonoBehaviour {
	class MethodToExecute
	{
		public Action<object> callback{ get; set; }
		public object parameters{ get; set; }
	};
	
	static private Queue<MethodToExecute> callbacks_ = new Queue<MethodToExecute>();
	
	void Start () {
	}
	
	void Update () {
		if(callbacks_.Count > 0)
		{
			MethodToExecute method = null;
			lock(callbacks_)
			{
				if(callbacks_.Count > 0)
				{
					method = callbacks_.Dequeue();
				}
			}
			if(method != null)
			{
				method.callback(method.parameters);
			}
		}
	}
	
	static public void execute(Action<object> method, object parameters)
	{
		lock(callbacks_)
		{
			MethodToExecute task = new MethodToExecute();
			task.callback = method;
			task.parameters = parameters;
			callbacks_.Enqueue(task);
		}		
	}
	
	static public void execute(Action<object> method)
	{
		execute(method, null);
	}

}
