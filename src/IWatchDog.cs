/*
 * Holds a timeout callback, timeoutEvent, and a disable call beside it.
 */
using System;

public interface IWatchDog
{
	Action timeoutEvent {get; set;}
	void disable();
}
