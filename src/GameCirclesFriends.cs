/*
 * Keeps a cached local player and friends list for a GameCircle friends source, loaded from a JSON
 * text file at construction and written back after each completed request. requestFriends builds a
 * per-request context that subscribes to the static AGSPlayerClient events, then asks for the
 * local player and the friend ids; the ids response in turn starts a batch friends request. The
 * context writes into the same FriendsData object that me and friends read. A counter of two waits
 * for both the player and the friends results before it unsubscribes and invokes the callback,
 * which saves first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GameCirclesFriends : IFriendsSource
{
	private class FriendsData
	{
		public Friend me { get; set; }
		public List<Friend> friends { get; set; }
	}

	private const string GameCirclesFriendsFileName = "GameCirclesFriends.json";
	private const string GlobalLeaderboardId = "Level_0";

	private ILog log_;
	private ITextStorage storage_;
	private IPandaSerializationAggregator serializationAggregator_;
	private FriendsData data_;

	public GameCirclesFriends(ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator)
	{
		log_ = log;
		storage_ = storage;
		serializationAggregator_ = serializationAggregator;
		initialize();
	}

	public void requestFriends(Action<IEnumerable<Friend>, Friend> callback)
	{
		// The wrapper saves the shared data before forwarding, so the file holds whatever the
		// context wrote into data_.
		var context = new FriendsRequestContext(data_, log_, (IEnumerable<Friend> friends, Friend me) =>
		{
			save(data_);
			callback(friends, me);
		});
		// Subscribing before the requests are issued means a completion raised during the request
		// call still reaches the context.
		AGSPlayerClient.RequestFriendIdsCompleted += context.onFriendsDataLoaded;
		AGSPlayerClient.RequestLocalPlayerCompleted += context.onPlayerDataLoaded;

		AGSPlayerClient.RequestLocalPlayer();

		AGSPlayerClient.RequestFriendIds();
	}

	public Friend me { get { return data_.me; } }
	
	public IEnumerable<Friend> friends { get { return data_.friends; } }

	private void initialize()
	{
		var data = load();
		// With no file, me and friends start as an empty player and an empty list instead of null.
		if(data == null) data = new FriendsData() { me = new Friend(), friends = new List<Friend>() };
		data_ = data;
	}

	private FriendsData load()
	{
		if(storage_.fileExists(GameCirclesFriendsFileName) == false) return null;

		var json = storage_.readTextFile(GameCirclesFriendsFileName);
		var data = serializationAggregator_.deserialize<FriendsData>(json);
		return data;
	}

	private void save(FriendsData data)
	{
		var json = serializationAggregator_.serialize(data);
		storage_.writeTextFile(GameCirclesFriendsFileName, json);
	}

	private class FriendsRequestContext
	{
		private Action<IEnumerable<Friend>, Friend> callback_;
		private FriendsData data_;
		private ILog log_;
		/// <summary>
		/// One count for each expected result, the local player and the batch friends response;
		/// each arrival lowers it, and reaching zero finishes the request.
		/// </summary>
		private int requestCount = 2;

		public FriendsRequestContext(FriendsData data, ILog log, Action<IEnumerable<Friend>, Friend> callback)
		{
			callback_ = callback;
			data_ = data;
			log_ = log;
		}

		public void onFriendsDataLoaded(AGSRequestFriendIdsResponse obj)
		{
			List<string> ids = obj.friendIds;
			// A null id list becomes empty so the batch request still runs and its completion
			// still counts toward requestCount.
			if(ids == null) ids = new List<string>();

			if(obj.IsError()) log_.LogError(string.Format("GameCircles friends id request failed! ({0})", obj.error));
			else log_.Log(string.Format("GameCircles received {0} id(s)", obj.friendIds.Count));

			// The ids only lead to the friends' aliases, which come from this second request; its
			// handler is removed in cleanup.
			AGSPlayerClient.RequestBatchFriendsCompleted += AGSPlayerClient_RequestBatchFriendsCompleted;
			AGSPlayerClient.RequestBatchFriends(ids);
		}

		private void AGSPlayerClient_RequestBatchFriendsCompleted(AGSRequestBatchFriendsResponse obj)
		{
			var friendsData = new List<Friend>();
			if(obj.IsError()) log_.LogError(string.Format("GameCircles friends request failed! ({0})", obj.error));
			else
			{
				foreach(var agsFriend in obj.friends)
				{
					friendsData.Add(new Friend() { id = agsFriend.playerId, name = agsFriend.alias });
				}
			}
			// On error the cached list is replaced with an empty one rather than kept.
			data_.friends = friendsData;

			log_.Log(string.Format("GameCircles received {0} friend(s)", friendsData.Count));

			requestCount--;
			if(requestCount <= 0)
			{
				cleanup();
				callback_(data_.friends, data_.me);
			}
		}

		public void onPlayerDataLoaded(AGSRequestPlayerResponse obj)
		{
			// A failed player request finishes at once, returning the cached me with whatever
			// friends are stored so far.
			if(obj.IsError())
			{
				log_.LogError(string.Format("GameCircles local player request failed! ({0})", obj.error));
				cleanup();
				callback_(data_.friends, data_.me);
			}
			else
			{
				data_.me = new Friend() { id = obj.player.playerId, name = obj.player.alias };

				log_.Log(string.Format("GameCircles local player received"));

				requestCount--;
				if(requestCount <= 0)
				{
					cleanup();
					callback_(data_.friends, data_.me);
				}
			}
		}

		/// <summary>
		/// Detaches from all three static events so this context stops receiving responses meant
		/// for later requests.
		/// </summary>
		private void cleanup()
		{
			AGSPlayerClient.RequestBatchFriendsCompleted -= AGSPlayerClient_RequestBatchFriendsCompleted;
			AGSPlayerClient.RequestFriendIdsCompleted -= onFriendsDataLoaded;
			AGSPlayerClient.RequestLocalPlayerCompleted -= onPlayerDataLoaded;
		}
	}
}
