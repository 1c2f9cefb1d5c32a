// Stand-in for the game's own server ("Panda"): a plain HTTP server on 127.0.0.1 that answers the game's calls from what it is sent, keeping its data in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class PandaServer
{
	// One analytics event as it arrived: the path, its fields (query and form) and the raw body.
	public class StatRecord
	{
		public string path;
		public Dictionary<string, string> fields;
		public string body;
	}

	class User
	{
		public string id, token, deviceId, fbId, gcId, pushToken;
		public Dictionary<int, int> scores = new Dictionary<int, int>();
	}

	public const int KeptStatEvents = 200;

	// Body of the services config file (/s/<project>/settings.json): every advert switched off unless a caller sets it.
	public static string servicesConfig = "{}";

	static readonly object lock_ = new object();
	static HttpListener listener_;
	static List<User> users_ = new List<User>();
	static List<StatRecord> statEvents_ = new List<StatRecord>();

	public static int port { get; private set; }

	// The last stat events received (oldest first, at most KeptStatEvents).
	public static StatRecord[] statEvents
	{
		get { lock (lock_) return statEvents_.ToArray(); }
	}

	// Starts answering on http://127.0.0.1:<port>/ with no users, scores or events.
	public static void Start(int port)
	{
		Stop();
		lock (lock_)
		{
			users_.Clear();
			statEvents_.Clear();
			var listener = new HttpListener();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			listener.Start();
			listener_ = listener;
			PandaServer.port = port;
			new Thread(() => serve(listener)) { IsBackground = true, Name = "PandaServer" }.Start();
		}
	}

	public static void Stop()
	{
		lock (lock_)
		{
			if (listener_ != null) listener_.Close();
			listener_ = null;
		}
	}

	static void serve(HttpListener listener)
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			int status = 200;
			string answer;
			try
			{
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				var fields = readFields(context.Request.QueryString, body);
				lock (lock_) answer = handle(context.Request.Url.AbsolutePath, fields, body, ref status);
			}
			catch (Exception e)
			{
				status = 500;
				answer = error(e.Message);
			}
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(answer);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception) { }
		}
	}

	static Dictionary<string, string> readFields(NameValueCollection query, string body)
	{
		var fields = new Dictionary<string, string>();
		foreach (string key in query) if (key != null) fields[key] = query[key];
		// The game posts form-encoded bodies only.
		var form = HttpUtility.ParseQueryString(body);
		foreach (string key in form) if (key != null) fields[key] = form[key];
		return fields;
	}

	static string handle(string path, Dictionary<string, string> fields, string body, ref int status)
	{
		if (path == "/social/application") return register(fields, ref status);
		if (path == "/social/android/payment_verify") return verifyPayment(fields);
		if (path.StartsWith("/s/") && path.EndsWith("/settings.json")) return servicesConfig;

		switch (path)
		{
			case "/social/device/push_token":
			case "/user/update":
			case "/user/set_level_score":
			case "/user/top/fb":
			case "/user/top/gc":
			case "/user/leaders/fb":
			case "/user/leaders/gc":
				User user = users_.Find(u => u.token == field(fields, "AUTH"));
				if (user == null) { status = 401; return error("unknown AUTH"); }
				return userCall(path, user, fields, ref status);
		}

		// Everything else is an analytics event (Stat posts one per request).
		record(path, fields, body);
		return "{\"ok\":1}";
	}

	static void record(string path, Dictionary<string, string> fields, string body)
	{
		statEvents_.Add(new StatRecord { path = path, fields = fields, body = body });
		if (statEvents_.Count > KeptStatEvents) statEvents_.RemoveAt(0);
	}

	// A device registers with its id and a signature; the same device keeps its user id and gets a new token.
	static string register(Dictionary<string, string> fields, ref int status)
	{
		string deviceId = field(fields, "md_id");
		if (deviceId == "" || field(fields, "sig") == "") { status = 400; return error("md_id and sig are required"); }
		User user = users_.Find(u => u.deviceId == deviceId);
		if (user == null)
		{
			user = new User { id = (users_.Count + 1).ToString(), deviceId = deviceId };
			users_.Add(user);
		}
		user.token = Guid.NewGuid().ToString("N");
		setIds(user, fields);
		if (field(fields, "push_token") != "") user.pushToken = fields["push_token"];
		return JsonConvert.SerializeObject(new Dictionary<string, string> { { "social.AUTH", user.token }, { "user.id", user.id } });
	}

	static string userCall(string path, User user, Dictionary<string, string> fields, ref int status)
	{
		if (path == "/social/device/push_token")
		{
			user.pushToken = field(fields, "token");
			return "{\"ok\":1}";
		}
		if (path == "/user/update")
		{
			setIds(user, fields);
			return "{\"ok\":1}";
		}
		if (path == "/user/set_level_score")
		{
			int level, score;
			if (!int.TryParse(field(fields, "level"), out level) || !int.TryParse(field(fields, "score"), out score)) { status = 400; return error("level and score must be numbers"); }
			// The best score of a level is kept.
			int old;
			if (!user.scores.TryGetValue(level, out old) || score > old) user.scores[level] = score;
			return "{\"ok\":1}";
		}

		// Top scores and leaders are answered among the users whose Facebook / GameCenter id is in "friends".
		bool fb = path.EndsWith("/fb");
		var friends = new HashSet<string>(field(fields, "friends").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
		var players = users_.Where(u => { string id = fb ? u.fbId : u.gcId; return id != null && friends.Contains(id); }).ToList();
		if (path.StartsWith("/user/top/"))
		{
			// Without a level: each player's total over all levels, as level 0.
			int level;
			if (!int.TryParse(field(fields, "level"), out level)) level = 0;
			var top = new JArray();
			var scored = players.Where(u => level == 0 ? u.scores.Count > 0 : u.scores.ContainsKey(level))
				.Select(u => new { user = u, score = level == 0 ? u.scores.Values.Sum() : u.scores[level] })
				.OrderByDescending(s => s.score);
			foreach (var s in scored)
				top.Add(new JObject { { "id", fb ? s.user.fbId : s.user.gcId }, { "score", s.score }, { "level", level } });
			return new JObject { { "top", top } }.ToString(Formatting.None);
		}

		// Leaders: per level, the best player and how many players have a score there.
		var leaders = new JArray();
		foreach (int level in players.SelectMany(u => u.scores.Keys).Distinct().OrderBy(l => l))
		{
			var onLevel = players.Where(u => u.scores.ContainsKey(level)).OrderByDescending(u => u.scores[level]).ToList();
			leaders.Add(new JObject { { "level", level }, { "leader_id", fb ? onLevel[0].fbId : onLevel[0].gcId }, { "total", onLevel.Count.ToString() } });
		}
		return new JObject { { "leaders", leaders } }.ToString(Formatting.None);
	}

	// A Google Play purchase is verified when it comes with its purchase data ("purchase" or "receipt_data") and the
	// signature ("purchase_sig"); anything else is refused for good (recoverable 0).
	static string verifyPayment(Dictionary<string, string> fields)
	{
		string receipt = field(fields, "purchase") != "" ? fields["purchase"] : field(fields, "receipt_data");
		string signature = field(fields, "purchase_sig");
		var answer = new JObject { { "transaction", field(fields, "transaction") }, { "recoverable", 0 }, { "purchase", receipt } };
		if (receipt == "" || signature == "")
		{
			answer["ok"] = 0;
			answer["message"] = "purchase data and signature are required";
			return answer.ToString(Formatting.None);
		}
		JObject purchase = null;
		try { purchase = JObject.Parse(receipt); }
		catch (JsonException) { }
		string orderId = purchase != null ? (string)purchase["orderId"] : null;
		var data = new JObject
		{
			{ "status", 0 },
			{ "receipt", new JObject {
				{ "product_id", purchase != null ? (string)purchase["productId"] : null },
				{ "transaction_id", orderId ?? field(fields, "transaction") },
				{ "purchase_date_ms", purchase != null && purchase["purchaseTime"] != null ? purchase["purchaseTime"].ToString() : null },
				{ "quantity", "1" } } }
		};
		answer["ok"] = 1;
		answer["message"] = "verified";
		if (orderId != null) answer["transaction"] = orderId;
		answer["data"] = data.ToString(Formatting.None);
		return answer.ToString(Formatting.None);
	}

	static void setIds(User user, Dictionary<string, string> fields)
	{
		if (field(fields, "fb_id") != "") user.fbId = fields["fb_id"];
		if (field(fields, "gc_id") != "") user.gcId = fields["gc_id"];
	}

	static string field(Dictionary<string, string> fields, string name)
	{
		string value;
		return fields.TryGetValue(name, out value) && value != null ? value : "";
	}

	static string error(string message)
	{
		return new JObject { { "error", message } }.ToString(Formatting.None);
	}
}
