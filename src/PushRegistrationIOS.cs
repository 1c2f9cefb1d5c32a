/*
 * Logs push-registration outcomes and forwards the token or error message to optional callbacks;
 * setup, register, shutdown and resetBadge have empty bodies.
 */
using UnityEngine;
using System;

public class PushRegistrationIOS : IPushRegistration
{
	public Action<string> onRegistrationSucceeded { get; set; }
	public Action<string> onRegistrationFailed { get; set; }

	
	public PushRegistrationIOS (ILog log)
	{
		log_ = log;
		
		setup();
	}
	
	private void setup()
	{
	}
	
	public void shutdown()
	{
	}
	
	public void register()
	{
	}
	
	public void resetBadge()
	{}
	
	private void onRegistrationSucceededHandler(string token)
	{
		log_.Log("Remote notifications registration done! Token: " + token );
		
		// Either callback may be left unset, so each handler checks for null before invoking it.
		if ( onRegistrationSucceeded != null )
			onRegistrationSucceeded(token);
	}
	
	private void onRegistrationFailedHandler(string message)
	{
		log_.Log("Remote notifications registration failed: " + message );	
		
		if ( onRegistrationFailed != null )
			onRegistrationFailed(message);
	}
	
	
	private ILog log_;
}
