/*
 * Caches friend data and per-level leaderboard scores locally, each in its own JSON text file,
 * through the injected storage and serializer. The constructor loads both files and builds an
 * empty record for any file that is missing. The me and friends properties read from the cached
 * friend record. Each save method serializes its whole record and overwrites that record's file.
 */
using System;
using System.Collections.Generic;


public class GameCenterSource : IFriendsSource, IScoreSource
{
	class FriendsData
	{
		public Friend me { get; set; }
		public List<Friend> friends { get; set; }
	}

	class LeaderboardData
	{
		/// <summary>
		/// Scores keyed by level number.
		/// </summary>
		public Dictionary<int, IEnumerable<PandaScore>> score { get; set; }
	}

	const string FriendsFileName = "GameCenterFriends.json";
	const string LeaderboardFileName = "GameCenterLeaderboard.json";

	ILog log_;
	ITextStorage storage_;
	IPandaSerializationAggregator serializationAggregator_;

	FriendsData friendsData_;
	LeaderboardData leaderboardData_;

	public GameCenterSource( ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator )
	{
		log_ = log;
		storage_ = storage;
		serializationAggregator_ = serializationAggregator;
		initialize();
	}

	void initialize()
	{
		var friendsData = loadFriends();
		// Fallback when no friends file exists: an empty profile and an empty list.
		if( friendsData == null )
		{
			friendsData = new FriendsData()
			{
				me = new Friend(),
				friends = new List<Friend>(),
			};
		}

		// Loaded separately from friends, so one file may exist while the other does not.
		var leaderboardData = loadLeaderboard();
		if( leaderboardData == null )
		{
			leaderboardData = new LeaderboardData()
			{
				score = new Dictionary<int, IEnumerable<PandaScore>>(),
			};
		}

		friendsData_ = friendsData;
		leaderboardData_ = leaderboardData;
	}

	/// <summary>
	/// Builds the leaderboard identifier for a level, e.g. level 3 gives "level3".
	/// </summary>
	string leaderboardId(int level)
	{
		return "level" + level;
	}

	public void setScoreForLevel(int level, int score, bool isUpdate, Action<string> callback)
	{
	}

	public void requestTopScoreForLevel(int level, IEnumerable<string> friendIds, Action<IEnumerable<PandaScore>> callback)
	{
	}

	public void requestFriends(Action<IEnumerable<Friend>, Friend> callback)
	{
	}


	#region IFriendsSource implementation
	public Friend me {
		get {
			return friendsData_.me;
		}
	}


	public IEnumerable<Friend> friends {
		get {
			return friendsData_.friends;
		}
	}
	#endregion

	/// <summary>
	/// Returns null when the file is absent, which initialize treats as a cue to build an empty
	/// record.
	/// </summary>
	FriendsData loadFriends()
	{
		if(!storage_.fileExists(FriendsFileName))
		{
			return null;
		}

		string friendsJson = storage_.readTextFile(FriendsFileName);
		var data = serializationAggregator_.deserialize<FriendsData>(friendsJson);
		return data;
	}

	/// <summary>
	/// Replaces the friends file contents with the serialized record.
	/// </summary>
	void saveFriends(FriendsData data)
	{
		string json = serializationAggregator_.serialize<FriendsData>(data);
		storage_.writeTextFile(FriendsFileName, json);
	}

	/// <summary>
	/// Same pattern as loadFriends, with its own file and type.
	/// </summary>
	LeaderboardData loadLeaderboard()
	{
		if(!storage_.fileExists(LeaderboardFileName))
		{
			return null;
		}

		string friendsJson = storage_.readTextFile(LeaderboardFileName);
		var data = serializationAggregator_.deserialize<LeaderboardData>(friendsJson);
		return data;
	}

	public void requestLeaders(IEnumerable<string> friendIds, Action<IEnumerable<LevelLeader>> callback)
	{
	}

	public IEnumerable<LevelLeader> getLeaders()
	{
		return null;
	}

	/// <summary>
	/// Replaces the leaderboard file with the full score dictionary.
	/// </summary>
	void saveLeaderboard(LeaderboardData data)
	{
		string json = serializationAggregator_.serialize<LeaderboardData>(data);
		storage_.writeTextFile(LeaderboardFileName, json);
	}
}
