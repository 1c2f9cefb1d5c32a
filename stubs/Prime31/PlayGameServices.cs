// Stand-in for the Prime31 Play Game Services plug-in (PlayGameServices, GPGManager, GPG* types): never signed in.
using System;
using System.Collections.Generic;

public enum GPGLeaderboardTimeScope
{
	AllTime
}

public class GPGAchievementMetadata
{
	public string achievementId;
	public int numberOfSteps;
	public int completedSteps;
	public float progress;
}

public class GPGScore
{
	public string playerId;
	public string displayName;
	public long value;
}

public class GPGPlayerInfo
{
	public string playerId;
	public string name;
}

// The plug-in's events; the stand-in raises them during the call that causes them.
public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;
	public static event Action<List<GPGScore>> loadScoresSucceededEvent;
	public static event Action<string, string> loadScoresFailedEvent;
	public static event Action<string, Dictionary<string, object>> submitScoreSucceededEvent;
	public static event Action<string, string> submitScoreFailedEvent;

	internal static void raiseAuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
	internal static void raiseLoadScoresFailed(string leaderboardId, string error) { if (loadScoresFailedEvent != null) loadScoresFailedEvent(leaderboardId, error); }
	internal static void raiseSubmitScoreFailed(string leaderboardId, string error) { if (submitScoreFailedEvent != null) submitScoreFailedEvent(leaderboardId, error); }
}

// There is no Google account here: sign-in fails, score calls fail, achievements and dialogs do nothing.
public static class PlayGameServices
{
	const string NotSignedIn = "not signed in";

	public static bool isSignedIn() { return false; }

	public static void authenticate() { GPGManager.raiseAuthenticationFailed("no Google account on this device"); }

	public static void attemptSilentAuthentication() { GPGManager.raiseAuthenticationFailed("no Google account on this device"); }

	public static void signOut() { }

	// Not signed in: an empty player.
	public static GPGPlayerInfo getLocalPlayerInfo() { return new GPGPlayerInfo(); }

	// Not signed in: no metadata.
	public static List<GPGAchievementMetadata> getAllAchievementMetadata() { return null; }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification) { }

	public static void incrementAchievement(string achievementId, int numSteps) { }

	public static void showAchievements() { }

	public static void showLeaderboards() { }

	public static void showShareDialog(string prefillText, string urlToShare) { }

	public static void submitScore(string leaderboardId, long score) { GPGManager.raiseSubmitScoreFailed(leaderboardId, NotSignedIn); }

	/// <summary>
	/// The time scope, social flag and personal window are ignored here, since the load always
	/// fails; the plug-in itself uses them to choose which leaderboard scores it loads.
	/// </summary>
	public static void loadScoresForLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial, bool personalWindow)
	{
		GPGManager.raiseLoadScoresFailed(leaderboardId, NotSignedIn);
	}
}
