/*
 * Exposes the static HomeThreadHelper.execute methods through IHomeThreadHelper by forwarding each
 * call.
 */
using System;

public class HomeThreadHelperAdaptor : IHomeThreadHelper
{
	public void execute(Action<object> method, object parameters)
	{
		HomeThreadHelper.execute(method, parameters);
	}
	
	public void execute(Action<object> method)
	{
		HomeThreadHelper.execute(method);   
	}
}
