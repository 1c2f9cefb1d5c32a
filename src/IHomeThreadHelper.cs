using System;

/// <summary>
/// Runs a callback on the main thread.
/// </summary>
public interface IHomeThreadHelper
{
	void execute(Action<object> method);
}
