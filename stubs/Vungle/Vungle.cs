// Stand-in for the Vungle video-ads plug-in (Vungle, VungleAndroid): no advert is ever available.
using System;

public static class VungleAndroid
{
	public static void init(string appId) { }
}

public static class Vungle
{
	public static event Action onAdStartedEvent;
	public static event Action onAdEndedEvent;
	public static event Action onCachedAdAvailableEvent;
	public static event Action<double, double> onAdViewedEvent;

	public static bool isAdvertAvailable() { return false; }

	// Nothing is cached, so nothing plays and no event is raised.
	public static void displayAdvert(bool showCloseButtonOnIOS) { }
}
