/*
 * Keeps a local cache of the player's own profile and friend list. The constructor loads it from a
 * JSON text file, or creates an empty record when no file exists. requestFriends starts two
 * asynchronous social calls through one FacebookRequestContext, which writes their results into
 * the same FriendsData instance that me and friends expose. After both calls have answered,
 * whether they succeeded or failed, the record is saved back to the file and the caller's callback
 * runs.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;

public class FacebookFriends : IFriendsSource 
{
	/// <summary>
	/// Serialized shape of the cache file; a request context writes into this same instance, so its
	/// updates appear in me and friends at once.
	/// </summary>
	class FriendsData
	{
		public Friend me { get; set; }
		public List<Friend> friends { get; set; }
	}

	/// <summary>
	/// Tracks one requestFriends round by counting outstanding replies and raising
	/// onFriendsReceived after the last one.
	/// </summary>
	class FacebookRequestContext
	{
		FriendsData data_;
		ILog log_;
		int requestCount_;

		public FacebookRequestContext( FriendsData data, ILog log )
		{
			// Two replies are expected, one through onMeResult and one through onFacebookFriends;
			// completion fires at zero whichever arrives first.
			requestCount_ = 2;

			data_ = data;
			log_ = log;
		}

		public Action<IEnumerable<Friend>, Friend> onFriendsReceived { get; set; }

		public void onMeResult(string error, FacebookMeResult meResult)
		{
			// On error the earlier me value stays, so the callback still receives the cached
			// profile.
			if(error == null)
			{
				// The name is the first and last name joined by a space, e.g. "Ann" and "Lee" give
				// "Ann Lee".
				data_.me = new Friend()
				{
					id = meResult.id,
					name = string.Join(" ", new []{ meResult.first_name, meResult.last_name })
				};
			
				log_.Log(string.Format("FacebookFriends me: {0} - {1}", data_.me.id, data_.me.name));
			}
			else
			{
				log_.LogError(string.Format("FacebookFriends: can't get information about myself!"));
			}

			// Decremented on both the success and the error path, so a failed call still lets the
			// round finish.
			--requestCount_;
			if(requestCount_ == 0)
			{
				onUpdateDone();
			}
		}

		public void onFacebookFriends(string error, FacebookFriendsResult result)
		{
			if(error == null)
			{
				// The list is assigned only after the loop, so a failed call leaves the cached
				// friends in place.
				var friends = new List<Friend>();
				foreach(FacebookFriend facebookFriend in result.data)
				{
					var friend = new Friend()
					{
						id = facebookFriend.id,
						name = facebookFriend.name
					};
	
					log_.Log(string.Format("FacebookFriends friend: {0} - {1}", friend.id, friend.name));
					friends.Add(friend);
				}
			
				data_.friends = friends;
			}
			else
			{
				log_.LogError(string.Format("FacebookFriends: can't get information about friends!"));
			}

			--requestCount_;
			if(requestCount_ == 0)
			{
				onUpdateDone();
			}
		}

		private void onUpdateDone()
		{
			// With no subscriber nothing is saved, because saving happens in the handler that
			// requestFriends attaches.
			if(onFriendsReceived != null)
			{
				onFriendsReceived(data_.friends, data_.me);
			}
		}
	}


	const string FacebookFriendsFileName = "FacebookFriends.json";

	ILog log_;
	ITextStorage storage_;
	IPandaSerializationAggregator serializationAggregator_;

	FriendsData data_;

	public FacebookFriends( ILog log, ITextStorage storage, IPandaSerializationAggregator serializationAggregator )
	{
		log_ = log;
		storage_ = storage;
		serializationAggregator_ = serializationAggregator;
		initialize();
	}

	public Friend me { get { return data_.me; } }
	public IEnumerable<Friend> friends { get { return data_.friends; } }

	void initialize()
	{
		var data = load();
		if( data == null )
		{
			data = new FriendsData()
			{
				me = new Friend(),
				friends = new List<Friend>(),
			};
		}

		data_ = data;
	}

	public void requestFriends(Action<IEnumerable<Friend>, Friend> callback)
	{
		// A new context per call gives each round its own counter while sharing data_.
		var context = new FacebookRequestContext(data_, log_){
			onFriendsReceived = (IEnumerable<Friend> friends, Friend me)=>{
				// Saves the whole shared record, including any half that failed and still holds
				// cached values.
				save(data_);
				callback(friends, me);
			},
		};

		VALRORIOSocial.getMe(context.onMeResult);
		VALRORIOSocial.getFriends(context.onFacebookFriends);
	}

	FriendsData load()
	{
		// A missing file yields null, and initialize replaces that with an empty record.
		if(!storage_.fileExists(FacebookFriendsFileName))
		{
			return null;
		}

		string friendsJson = storage_.readTextFile(FacebookFriendsFileName);
		var data = serializationAggregator_.deserialize<FriendsData>(friendsJson);
		return data;
	}

	void save(FriendsData data)
	{
		string json = serializationAggregator_.serialize<FriendsData>(data);
		storage_.writeTextFile(FacebookFriendsFileName, json);
	}
}
