/*
 * Fetches the remote services settings and passes them to a callback.
 */
using System;

public interface IServicesConfigLoader
{
	void getConfig(Action<ServicesConfig> onConfigLoad);
}
