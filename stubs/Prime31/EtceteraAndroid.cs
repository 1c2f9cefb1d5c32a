// Stand-in for the Prime31 Etcetera Android plug-in: the review prompt is never shown.
public static class EtceteraAndroid
{
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore) { }
}
