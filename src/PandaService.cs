/*
 * Client for a game backend over HTTP. It registers the device, then sends push tokens, user ids
 * and level scores, and fetches top scores and leaders among Facebook or Game Center friends. Each
 * call builds a Fields set, turns it into a GET query or a POST body through makeRequest, and
 * hands it to the async HTTP client with a response handler and a RequestExtra retry counter.
 * Calls made before register has produced an auth token are queued as closures. They are replayed
 * only when the registration response arrives, so register must be called before any of them can
 * go out.
 */
using System;
using System.Collections.Generic;
using JsonFx;
using JsonFx.Json;

public interface IPandaScore
{
	Action onPushTokenRegisterationDone {get; set;}
	Action onPushTokenRegisterationFailed {get; set;}
	Action<IEnumerable<PandaScore>> onTopScore {get; set;}
	Action<string> onTopScoreFailed {get; set;}

	void setScoreForLevel(int level, int score, bool isUpdate, Action<string> callback);
	void getTopScore(SocialNetwork network, int level, string[] friendsId, Action<IEnumerable<PandaScore>> callback);
	void getLeaders(SocialNetwork network, string[] friendsId, Action<IEnumerable<LevelLeader>> callback);
}

public interface IPandaService : IPandaScore
{
	string userId { get; }
	string authToken { get; }

	void register(PandaRegistrationContext context);
	void registerPushToken(string pushToken);
	void updateUser(string fb_id, string gc_id);
}

public class PandaService : IPandaService
{
	/// <summary>
	/// Server paths joined to configuration_.pandaServer by makeRequest. Facebook and Game Center
	/// use separate paths for top scores and for leaders.
	/// </summary>
	private const string RegisterPath = "/social/application";
	public const string AndroidPaymentVerifyPath = "/social/android/payment_verify";
	private const string PushTokenPath = "/social/device/push_token";
	private const string UpdateUserData = "/user/update";
	private const string SetScoreForLevel = "/user/set_level_score";
	private const string GetScoresFb = "/user/top/fb";
	private const string GetScoresGc = "/user/top/gc";
	private const string GetLeadersFb = "/user/leaders/fb";
	private const string GetLeadersGc = "/user/leaders/gc";

	private const string Signature = "YOUR_SIGNATURE_KEY";
	/// <summary>
	/// Delay the scheduler waits before resending a request that came back with status 0, treated
	/// as a network error.
	/// </summary>
	public const int RetryTimeoutMs = 5000;
	/// <summary>
	/// Starting value of RequestExtra.retries, which also caps the total number of sends. Each
	/// response decrements it and a resend happens only while it stays above zero, so with 5 the
	/// request goes out at most 5 times: one send and up to 4 resends.
	/// </summary>
	public const int RetriesCount = 5;

	private IAsyncHttpClient httpClient_;
	private BuildConfiguration configuration_;
	private IPandaSerializationAggregator serialization_;
	private IPlatformStuff platformStuff_;
	private ILog log_;
	private IScheduler scheduler_;

	/// <summary>
	/// Both start empty until a registration response carries them. An empty authToken_ is what
	/// makes the public calls queue themselves instead of sending.
	/// </summary>
	private string userId_ = string.Empty;
	private string authToken_ = string.Empty;
	// Once registration has failed, calls no longer wait for a token: they go out without one and
	// report the server's refusal through their own callbacks.
	private bool registrationFailed_;

	/// <summary>
	/// Closures waiting for registration to finish. Guarded by a lock on the list itself and
	/// swapped out whole by executePendingActions.
	/// </summary>
	private List<Action> pendingActions_ = new List<Action>();

	public class Receipt
	{
		public string bid;
		public string quantity;
		public string purchase_date_ms;
		public string original_purchase_date_pst;
		public string item_id;
		public string purchase_date;
		public string original_purchase_date_ms;
		public string purchase_date_pst;
		public string product_id;
		public string bvrs;
		public string transaction_id;
		public string original_purchase_date;
		public string unique_vendor_identifier;
		public string unique_identifier;
		public string original_transaction_id;
	}

	/// <summary>
	/// Shape the top-score response body is deserialized into in topScoreCallback: an object whose
	/// "top" member holds the score list passed to the caller.
	/// </summary>
	public class TopScores
	{
		public IEnumerable<PandaScore> top
		{ get; set;}
	}

	public PandaService(IAsyncHttpClient httpClient, BuildConfiguration configuration, IPandaSerializationAggregator serialization,
		IPlatformStuff platformStuff, ILog log, IScheduler scheduler)
	{
		configuration_ = configuration;
		httpClient_ = httpClient;
		serialization_ = serialization;
		platformStuff_ = platformStuff;
		log_ = log;
		scheduler_ = scheduler;
	}

	public string userId
	{
		get { return userId_; }
	}
	public string authToken
	{
		get { return authToken_; }
	}

	public Action onPushTokenRegisterationDone
	{ get; set; }
	public Action onPushTokenRegisterationFailed
	{ get; set; }
	public Action<IEnumerable<PandaScore>> onTopScore
	{ get; set; }
	public Action<string> onTopScoreFailed
	{ get; set; }



	/// <summary>
	/// Sorts the pairs by key with string.Compare and concatenates them as key=value with no
	/// separator, then appends ckey and hashes the result. For example, md_id=A and md_name=B give
	/// "md_id=Amd_name=B" followed by ckey. Any change to key order, separators or encoding changes
	/// the hash.
	/// </summary>
	public string calculateSignature(Fields parameters, string ckey)
	{
		var pairs = parameters.ToArray();
		Array.Sort(pairs, (x, y) => string.Compare(x.Key, y.Key));
		string queryString = string.Empty;
		foreach (var pair in pairs)
		{
			queryString += (pair.Key + "=" + pair.Value);
		}
		string serializedString = queryString + ckey;

		string hash = Utils.MD5(serializedString);

		return hash;
	}

	/// <summary>
	/// Percent-escapes every key and value and treats nulls as empty strings, so one null value
	/// cannot throw and drop the whole request. For example, friends=1,2 becomes "friends=1%2C2".
	/// </summary>
	public string serializeFields(Fields fields, string separator = "&")
	{
		var pairs = fields.ToArray();

		// halt-proof serialization
		string[] encodedPairs = new string[pairs.Length];
		int numPair = 0;
		foreach (var pair in pairs)
		{
			encodedPairs[numPair++] = System.Uri.EscapeDataString(pair.Key ?? string.Empty) + "=" +
				System.Uri.EscapeDataString(pair.Value ?? string.Empty);
		}
		string fieldQueryString = string.Join(separator, encodedPairs);

		return fieldQueryString;
	}

	/// <summary>
	/// Safe to call from any thread. Each queued action runs at most once, on the thread that
	/// handles the registration response.
	/// </summary>
	public void addPendingAction(Action action)
	{
		lock (pendingActions_)
		{
			pendingActions_.Add(action);
		}
	}
	/// <summary>
	/// Swaps in a fresh list under the lock and runs the old one outside it, so an action can queue
	/// itself again without deadlocking or changing the list being iterated. A 200 response without
	/// social.AUTH leaves the token empty and registrationFailed_ false, so replayed calls simply
	/// queue themselves again.
	/// </summary>
	private void executePendingActions()
	{
		List<Action> oldBackup;
		lock (pendingActions_)
		{
			oldBackup = pendingActions_;
			pendingActions_ = new List<Action>();
		}
		foreach (var action in oldBackup)
		{
			action();
		}
	}

	/// <summary>
	/// GET requests carry the serialized fields in the query string and POST requests carry them as
	/// the body, never both. The full URL and body are logged, including the AUTH field.
	/// </summary>
	public AsyncHttpRequest makeRequest(string servicePath, Fields fields, bool isGetMethod)
	{
		string address = "http://" + configuration_.pandaServer + servicePath;
		string fieldQueryString = serializeFields(fields);
		var httpMethod = isGetMethod ? AsyncHttpRequest.Method.GET : AsyncHttpRequest.Method.POST;

		if(isGetMethod)
			address += ("?" + fieldQueryString);

		AsyncHttpRequest request = new AsyncHttpRequest(httpMethod, address);

		if (!isGetMethod)
			request.body = fieldQueryString;

		log_.Log(string.Format("HttpRequest:\nurl: {0}\nbody: {1}", address, request.body));

		return request;
	}

	/// <summary>
	/// The signature is computed when only md_id and md_name are in the set. Moving the sig line
	/// lower would make it cover the other fields too and change the value.
	/// </summary>
	public void register(PandaRegistrationContext context)
	{
		Fields fields = new Fields();
		fields.Add("md_id", context.deviceId);
		fields.Add("md_name", context.deviceName ?? string.Empty);
		fields.Add("sig", calculateSignature(fields, Signature));
		fields.Add("device", context.deviceId);
		fields.Add("push_token", context.pushToken);
		fields.Add("locale", platformStuff_.getCurrentLocale());
		fields.Add("env", context.environment);
		fields.Add("ios_idfa", context.deviceId);
		fields.Add("fb_id", context.facebookId);
		fields.Add("gc_id", context.gameCenterId);
		fields.Add("souls", context.totalSoulsPurchased.ToString());
		fields.Add("levels", context.topLevels.ToString());

		AsyncHttpRequest request = makeRequest(RegisterPath, fields, false);
		// The context rides along as userData so the response handler can write the received token
		// back into it.
		request.extra = new RequestExtra() { retries = RetriesCount, userData = context };
		request.callback = onPandaRegisterResponse;
		httpClient_.asyncSend(request);
	}

	/// <summary>
	/// Status 0 with attempts left schedules a resend of the same request object. Any other outcome
	/// ends registration. A 200 stores the token and user id and replays queued calls. Every other
	/// status, including a status 0 once attempts are used up, marks registration as failed and
	/// replays queued calls, which then go out with an empty AUTH.
	/// </summary>
	private void onPandaRegisterResponse(AsyncHttpRequest sourceRequest, int statusCode, string responseBody)
	{
		log_.Log(String.Format("Panda response ({0}): {1}", statusCode, responseBody));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		extra.retries--;

		if (statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Panda: registeration failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
		}
		else
		{
			if (statusCode == 200)
			{
				PandaRegistrationContext pandaContext = (PandaRegistrationContext)extra.userData;
				Dictionary<string, string> jsonObject = null;
				try
				{
					// The body is read as a flat string-to-string map. If parsing or a lookup
					// throws, the exception is swallowed before executePendingActions runs, so
					// queued calls stay queued and registrationFailed_ remains false.
					jsonObject = JsonReader.Deserialize<Dictionary<string, string>>(responseBody);

					string tmpAuth;
					if (jsonObject.TryGetValue("social.AUTH", out tmpAuth))
					{
						pandaContext.authToken = tmpAuth;
						authToken_ = tmpAuth;
					}

					string tmpUserId;
					if (jsonObject.TryGetValue("user.id", out tmpUserId))
						userId_ = tmpUserId;

					log_.Log(String.Format("social.AUTH: {0}", String.IsNullOrEmpty(tmpAuth) ? "<none>" : "<received>"));
					executePendingActions();
				}
				catch(Exception)
				{
				}
			}
			else
			{
				registrationFailed_ = true;
				executePendingActions();
			}
		}

	}

	/// <summary>
	/// While there is no token and registration has not failed, the call is queued with its
	/// argument captured. The replay re-enters this method and checks the condition again.
	/// </summary>
	public void registerPushToken(string pushToken)
	{
		if (String.IsNullOrEmpty(authToken_) && !registrationFailed_)
		{
			addPendingAction(()=>registerPushToken(pushToken));
			return;
		}

		Fields fields = new Fields();
		fields.Add("token", pushToken);
		fields.Add("AUTH", authToken_);
		AsyncHttpRequest request = makeRequest(PushTokenPath, fields, true);
		request.callback = onPandaTokenResponse;
		request.extra = new RequestExtra() { retries = RetriesCount };
		httpClient_.asyncSend(request);
	}

	/// <summary>
	/// Only a 200 fires onPushTokenRegisterationDone. Any non-zero error status, or status 0 after
	/// the last attempt, fires onPushTokenRegisterationFailed, so a caller hears exactly one final
	/// outcome per request.
	/// </summary>
	private void onPandaTokenResponse(AsyncHttpRequest sourceRequest, int statusCode, string responseBody)
	{
		RequestExtra extra = sourceRequest.extra as RequestExtra;
		extra.retries--;

		if (statusCode == 200)
		{
			log_.Log(String.Format("Panda: push token has been successfuly registered ({0}): {1}", statusCode, responseBody));
			if (onPushTokenRegisterationDone != null)
				onPushTokenRegisterationDone();
		}
		else if(statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Panda: push token registeration failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
		}
		else
		{
			log_.Log(String.Format("Panda: push token registeration failed! ({0}): {1}", statusCode, responseBody));
			if (onPushTokenRegisterationFailed != null)
				onPushTokenRegisterationFailed();
		}
	}

	/// <summary>
	/// Empty or null ids are left out of the request rather than sent as empty values. If both are
	/// empty, only AUTH is sent.
	/// </summary>
	public void updateUser(string fb_id, string gc_id)
	{
		if (String.IsNullOrEmpty(authToken_) && !registrationFailed_)
		{
			addPendingAction(() => updateUser(fb_id, gc_id));
			return;
		}

		Fields fields = new Fields();
		if (!String.IsNullOrEmpty(fb_id))
			fields.Add("fb_id", fb_id);

		if (!String.IsNullOrEmpty(gc_id))
			fields.Add("gc_id", gc_id);

		fields.Add("AUTH", authToken_);

		AsyncHttpRequest request = makeRequest(UpdateUserData, fields, true);
		request.callback = retryIfNetworkError;
		request.extra = new RequestExtra { retries = RetriesCount };
		httpClient_.asyncSend(request);
	}


	/// <summary>
	/// Shared handler for requests whose result nobody waits for. It resends on network errors
	/// while attempts remain and otherwise only logs the response.
	/// </summary>
	private void retryIfNetworkError(AsyncHttpRequest sourceRequest, int statusCode, string body)
	{
		log_.Log(String.Format("Response ({0}): {1}", statusCode, body));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		extra.retries--;
		
		if(statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Panda: failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
		}
	}
	
	/// <summary>
	/// The callback receives null on success, or a status-and-body string on failure. It is carried
	/// in RequestExtra.userData so the response handler can reach it after retries.
	/// </summary>
	public void setScoreForLevel(int level, int score, bool isUpdate, Action<string> callback)
	{
		if (String.IsNullOrEmpty(authToken_) && !registrationFailed_)
		{
			addPendingAction(()=>setScoreForLevel(level, score, isUpdate, callback));
			return;
		}

		Fields fields = new Fields();
		fields.Add("level", level.ToString());
		fields.Add("score", score.ToString());
		fields.Add("update", isUpdate ? "1" : "0");
		fields.Add("AUTH", authToken_);

		AsyncHttpRequest request = makeRequest(SetScoreForLevel, fields, true);
		request.callback = setScoreForLevelResponse;
		request.extra = new RequestExtra() { retries = RetriesCount, userData = callback };
		httpClient_.asyncSend(request);
	}

	/// <summary>
	/// The callback is called at most once per request, after the final attempt. It gets "0 :
	/// network error" once attempts run out, "status:body" for any non-200 status (for example
	/// "500:oops"), or null on success.
	/// </summary>
	private void setScoreForLevelResponse(AsyncHttpRequest sourceRequest, int statusCode, string body)
	{
		log_.Log(String.Format("Response ({0}): {1}", statusCode, body));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		extra.retries--;
		var callback = (extra.userData as Action<string>);
		
		if (statusCode == 0) // Network error
		{
			if (extra.retries > 0)
			{
				log_.Log(String.Format("Panda: failed! Attempts left: {0}", extra.retries));
				scheduler_.schedule(RetryTimeoutMs, (_) =>
				{
					httpClient_.asyncSend(sourceRequest);
				}, null);
				return;
			}

			if (callback != null)
				callback("0 : network error");
			return;
		}
		else
		{
			if (statusCode != 200)
			{
				if(callback != null)
					callback(String.Format("{0}:{1}", statusCode, body));
				return;
			}
		}

		// at this point everything is allright, calling the callback
		if (callback != null)
			callback(null);
	}

	/// <summary>
	/// A level of 0 or less omits the level field. A network other than the two handled leaves the
	/// path empty, so the request goes to the server root. friendsId must not be null, since
	/// String.Join throws on a null array.
	/// </summary>
	public void getTopScore(SocialNetwork network, int level, string[] friendsId, Action<IEnumerable<PandaScore>> callback)
	{
		if (String.IsNullOrEmpty(authToken_) && !registrationFailed_)
		{
			addPendingAction(()=>getTopScore(network, level, friendsId, callback));
			return;
		}

		Fields fields = new Fields();

		string requestUrl = String.Empty;
		switch(network)
		{
			case SocialNetwork.Facebook: requestUrl = GetScoresFb; break;
			case SocialNetwork.Gamecenter: requestUrl = GetScoresGc; break;
		}

		if (level > 0)
			fields.Add("level", level.ToString());

		fields.Add("AUTH", authToken_);
		fields.Add("friends", String.Join(",", friendsId));

		AsyncHttpRequest request = makeRequest(requestUrl, fields, false);
		request.callback = topScoreCallback;
		request.extra = new RequestExtra { retries = RetriesCount, userData = callback };
		httpClient_.asyncSend(request);
	}
	/// <summary>
	/// The callback receives null for a final network error, a non-200 status, or a body that fails
	/// to deserialize, so callers cannot tell these cases apart. On success it receives
	/// topScores.top, which can itself be null if the body lacks that member.
	/// </summary>
	private void topScoreCallback(AsyncHttpRequest sourceRequest, int statusCode, string body)
	{
		log_.Log(String.Format("Response ({0}): {1}", statusCode, body));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		var callback = (extra.userData as Action<IEnumerable<PandaScore>>);
		extra.retries--;
		
		if (statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Panda: failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
			return;
		}
		else
		{
			if (statusCode != 200)
			{
				if (callback != null)
					callback(null);
				return;
			}
		}

		TopScores topScores = null;

		try
		{
			topScores = serialization_.deserialize<TopScores>(body);
		}
		catch (Exception)
		{
		}

		if (topScores == null)
		{
			log_.LogError("TopScore: server response is incorrect!");
			if (callback != null)
				callback(null);
			return;
		}

		if (callback != null)
			callback(topScores.top);
	}

	/// <summary>
	/// Same flow as getTopScore without the level filter. Results come back through leadersCallback
	/// as LevelLeader entries.
	/// </summary>
	public void getLeaders(SocialNetwork network, string[] friendsId, Action<IEnumerable<LevelLeader>> callback)
	{
		if (String.IsNullOrEmpty(authToken_) && !registrationFailed_)
		{
			addPendingAction(()=>getLeaders(network, friendsId, callback));
			return;
		}

		Fields fields = new Fields();

		string requestUrl = String.Empty;
		switch(network)
		{
			case SocialNetwork.Facebook: requestUrl = GetLeadersFb; break;
			case SocialNetwork.Gamecenter: requestUrl = GetLeadersGc; break;
		}

		fields.Add("AUTH", authToken_);
		fields.Add("friends", String.Join(",", friendsId));

		AsyncHttpRequest request = makeRequest(requestUrl, fields, false);
		request.callback = leadersCallback;
		request.extra = new RequestExtra { retries = RetriesCount, userData = callback };
		httpClient_.asyncSend(request);
	}
	/// <summary>
	/// Mirrors topScoreCallback, but deserializes into Leaders and hands back its leaders member.
	/// The logged error text is shared with the top-score path.
	/// </summary>
	private void leadersCallback(AsyncHttpRequest sourceRequest, int statusCode, string body)
	{
		log_.Log(String.Format("Response ({0}): {1}", statusCode, body));

		RequestExtra extra = sourceRequest.extra as RequestExtra;
		var callback = (extra.userData as Action<IEnumerable<LevelLeader>>);
		extra.retries--;

		if (statusCode == 0 && extra.retries > 0) // Network error
		{
			log_.Log(String.Format("Panda: failed! Attempts left: {0}", extra.retries));
			scheduler_.schedule(RetryTimeoutMs, (_) =>
			{
				httpClient_.asyncSend(sourceRequest);
			}, null);
			return;
		}
		else
		{
			if (statusCode != 200)
			{
				if (callback != null)
					callback(null);
				return;
			}
		}

		Leaders leaders = null;

		try
		{
			leaders = serialization_.deserialize<Leaders>(body);
		}
		catch (Exception)
		{
		}

		if (leaders == null)
		{
			log_.LogError("TopScore: server response is incorrect!");
			if (callback != null)
				callback(null);
			return;
		}

		if (callback != null)
			callback(leaders.leaders);
	}
}
