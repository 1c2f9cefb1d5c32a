using System;

/// <summary>
/// Registers the device for push notifications.
/// </summary>
public interface IPushRegistration
{
	Action<string> onRegistrationSucceeded {get; set;}
	Action<string> onRegistrationFailed {get; set;}

	void register();
	void resetBadge();
	void shutdown();
}
