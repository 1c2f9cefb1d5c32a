// Stand-in for the Amazon GameCircle plug-in (AGS* clients, responses and events): the service is never ready, requests answer with an error response.
using System;
using System.Collections.Generic;

public enum LeaderboardScope
{
	FriendsAllTime
}

public class AGSPlayer
{
	public string playerId;
	public string alias;
}

public class AGSScore
{
	public AGSPlayer player;
	public long scoreValue;
}

public class AGSRequestResponse
{
	internal const string NotReady = "GameCircle service is not ready";

	public string error;

	public bool IsError() { return !string.IsNullOrEmpty(error); }
}

public class AGSRequestPlayerResponse : AGSRequestResponse
{
	public AGSPlayer player;
}

public class AGSRequestFriendIdsResponse : AGSRequestResponse
{
	public List<string> friendIds;
}

public class AGSRequestBatchFriendsResponse : AGSRequestResponse
{
	public List<AGSPlayer> friends;
}

public class AGSRequestScoresResponse : AGSRequestResponse
{
	public string leaderboardId;
	public List<AGSScore> scores;
}

public class AGSSubmitScoreResponse : AGSRequestResponse
{
	public string leaderboardId;
}

// There is no Amazon account here: initialisation reports the service not ready.
public class AGSClient
{
	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	/// <summary>
	/// Always false in this stub, whereas the GameCircle plug-in reports true once the service has
	/// started.
	/// </summary>
	public static bool IsServiceReady() { return false; }

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		// The not-ready event is raised at once, inside Init, and ServiceReadyEvent is never
		// raised; the plug-in raises one of them later, when its asynchronous start finishes.
		if (ServiceNotReadyEvent != null) ServiceNotReadyEvent(AGSRequestResponse.NotReady);
	}
}

public class AGSAchievementsClient
{
	public static void UpdateAchievementProgress(string achievementId, float progress, int userData) { }

	public static void ShowAchievementsOverlay() { }
}

public class AGSLeaderboardsClient
{
	public static event Action<AGSSubmitScoreResponse> SubmitScoreCompleted;
	public static event Action<AGSRequestScoresResponse> RequestScoresCompleted;

	public static void SubmitScore(string leaderboardId, long score, int userData)
	{
		if (SubmitScoreCompleted != null) SubmitScoreCompleted(new AGSSubmitScoreResponse { error = AGSRequestResponse.NotReady, leaderboardId = leaderboardId });
	}

	public static void RequestScores(string leaderboardId, LeaderboardScope scope, int userData)
	{
		// Answers at once with an error and an empty score list, unlike the plug-in, which fetches
		// the scores from the service and reports them later.
		if (RequestScoresCompleted != null) RequestScoresCompleted(new AGSRequestScoresResponse { error = AGSRequestResponse.NotReady, leaderboardId = leaderboardId, scores = new List<AGSScore>() });
	}

	public static void ShowLeaderboardsOverlay() { }
}

public class AGSPlayerClient
{
	public static event Action<AGSRequestPlayerResponse> RequestLocalPlayerCompleted;
	public static event Action<AGSRequestFriendIdsResponse> RequestFriendIdsCompleted;
	public static event Action<AGSRequestBatchFriendsResponse> RequestBatchFriendsCompleted;

	public static void RequestLocalPlayer()
	{
		if (RequestLocalPlayerCompleted != null) RequestLocalPlayerCompleted(new AGSRequestPlayerResponse { error = AGSRequestResponse.NotReady });
	}

	public static void RequestFriendIds()
	{
		if (RequestFriendIdsCompleted != null) RequestFriendIdsCompleted(new AGSRequestFriendIdsResponse { error = AGSRequestResponse.NotReady });
	}

	public static void RequestBatchFriends(List<string> playerIds)
	{
		if (RequestBatchFriendsCompleted != null) RequestBatchFriendsCompleted(new AGSRequestBatchFriendsResponse { error = AGSRequestResponse.NotReady, friends = new List<AGSPlayer>() });
	}
}
