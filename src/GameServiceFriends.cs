using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#if ENABLE_PLAY_GAME_SERVICES

public class GameServiceFriends : IFriendsSource
{
    private const string GameServiceFriendsFileName = "GameServiceFriends.json";
    private const string GlobalLeaderboardId = "{your_global_leaderboard_id}";
#pragma warning disable 0649
    

    private class FriendsData
	{
        public Friend me { get; set; }
        public List<Friend> friends { get; set; }
    }

    private class FriendsRequestContext
    {
        private Action<IEnumerable<Friend>, Friend> callback_;
        private FriendsData data_;
        private ILog log_;

        public FriendsRequestContext(FriendsData data, ILog log, Action<IEnumerable<Friend>, Friend> callback)
        {
            callback_ = callback;
            data_ = data;
            log_ = log;
        }

        public void onPlayerDataLoaded (List<GPGScore> players)
        {
            var friends = new List<Friend>();
            foreach (var player in players)
            {
                friends.Add(new Friend{ id= player.playerId, name=player.displayName});
            }

            data_.friends = friends;
            log_.Log(String.Format("GameService received {0} friend(s)", friends.Count));

            cleanup();
            
            callback_(data_.friends, data_.me);
        }

        public void onLoadPlayerDataFailed (string leaderboardId, string error)
        {
            log_.LogError(String.Format("GameService friends request failed! ({0})", error));
            cleanup();
            callback_(data_.friends, data_.me);
        }

        void cleanup ()
        {
            GPGManager.loadScoresFailedEvent     -= onLoadPlayerDataFailed;
            GPGManager.loadScoresSucceededEvent  -= onPlayerDataLoaded;
        }
    }

    private ILog log_;
	private ITextStorage storage_;
    private IPandaSerializationAggregator serializationAggregator_;
	private FriendsData data_;

	public GameServiceFriends(ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator)
	{
        log_ = log;
		storage_ = storage;
        serializationAggregator_ = serializationAggregator;
		initialize();
	}

    public void requestFriends (Action<IEnumerable<Friend>, Friend> callback)
    {
        var curPlayer = PlayGameServices.getLocalPlayerInfo();
        data_.me = new Friend{ id=curPlayer.playerId, name=curPlayer.name };
        var context = new FriendsRequestContext(data_, log_,
                                                (IEnumerable<Friend> friends, Friend me) =>
                                                {
                                                    save(data_);
                                                    callback(friends, me);
                                                });
        GPGManager.loadScoresFailedEvent      += context.onLoadPlayerDataFailed;
        GPGManager.loadScoresSucceededEvent       += context.onPlayerDataLoaded;

        PlayGameServices.loadScoresForLeaderboard(GlobalLeaderboardId, GPGLeaderboardTimeScope.AllTime, true, false);
    }

	public Friend me
	{
		get
		{
			return data_.me;
		}
	}

	public IEnumerable<Friend> friends
	{
		get
		{
			return data_.friends;
		}
	}

	private void initialize()
	{
		
        FriendsData data = load();
		if (data == null)
		{
            data = new FriendsData{ me = new Friend(), friends = new List<Friend>()};
		}

		data_ = data;
	}

    private FriendsData load()
	{
		if (!storage_.fileExists(GameServiceFriendsFileName))
		{
			return null;
		}

		string json = storage_.readTextFile(GameServiceFriendsFileName);
        FriendsData data = serializationAggregator_.deserialize<FriendsData>(json);
		return data;
	}

	private void save(FriendsData data)
	{
		string json = serializationAggregator_.serialize(data);
        storage_.writeTextFile(GameServiceFriendsFileName, json);
	}
}
#endif
