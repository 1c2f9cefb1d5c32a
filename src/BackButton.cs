/*
 * Lazily created singleton that runs the most recently subscribed callback when Escape is pressed,
 * treating subscriptions as a stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BackButton : MonoBehaviour 
{
	private const string objectName = "BackButton";

	private Stack<Action> actions = new Stack<Action>();

	private static BackButton instance_ = null;

	public static BackButton instance
	{
		get
		{
			if (instance_ == null)
				instance_ = (new GameObject(objectName)).AddComponent<BackButton>();
			return instance_;
		}
	}

	public bool isEnable
	{
		get; set;
	}

	private void Start()
	{
		// Until Start runs, isEnable is false and Escape is ignored.
		isEnable = true;
	}

	public void Subscribe(Action subscribeAction)
	{
		actions.Push(subscribeAction);
	}

	public void Unsubscribe()
	{
		// The bottom action is never popped, so once anything is subscribed one handler stays
		// registered.
		if (actions.Count > 1)
			actions.Pop();
	}

	private void Update()
	{
		if (isEnable)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (actions.Count > 0)
				{
					Action action = actions.Peek();
					if (action != null)
						action();
				}
			}
		}
	}

}
