// Stand-in for the Tapjoy Android offer-wall plug-in (TapjoyAndroid, TapjoyAndroidManager): no offers, no points earned.
using System;

public static class TapjoyAndroidManager
{
	public static event Action<string> earnedTapPointsEvent;
}

public static class TapjoyAndroid
{
	public static void init(string appId, string secretKey) { }

	// The offer wall is empty: nothing is shown and nothing is earned.
	public static void showOffers() { }

	// No points were earned, so earnedTapPointsEvent is not raised.
	public static void getTapPoints() { }
}
