// Stand-in for the Prime31 core (P31Error, Json, HTTPVerb) and its Facebook Android plug-in (Facebook, FacebookAndroid, FacebookManager, result types): never logged in.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Prime31
{
	public class P31Error
	{
		public string message;
	}

	public enum HTTPVerb
	{
		POST
	}

	public static class Json
	{
		// Turns a decoded JSON value (or JSON text) into T, member names matching the JSON keys.
		public static T decodeObject<T>(object jsonObject)
		{
			if (jsonObject == null) return default(T);
			var text = jsonObject as string;
			return text != null ? JsonConvert.DeserializeObject<T>(text) : JToken.FromObject(jsonObject).ToObject<T>();
		}
	}

	// Graph API client: with no session every request calls back with an error.
	public class Facebook
	{
		const string NoSession = "no Facebook session";
		static Facebook instance_ = new Facebook();

		public static Facebook instance { get { return instance_; } }

		public void graphRequest(string path, Action<string, object> completionHandler)
		{
			if (completionHandler != null) completionHandler(NoSession, null);
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			if (completionHandler != null) completionHandler(NoSession, null);
		}

		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			if (completionHandler != null) completionHandler(NoSession, null);
		}

		public void getSessionPermissionsOnServer(Action<string, List<string>> completionHandler)
		{
			if (completionHandler != null) completionHandler(NoSession, null);
		}

		public void checkSessionValidityOnServer(Action<bool> completionHandler)
		{
			if (completionHandler != null) completionHandler(false);
		}

		// No network here: no picture.
		public void fetchProfileImageForUserId(string userId, Action<Texture2D> completionHandler)
		{
			if (completionHandler != null) completionHandler(null);
		}
	}
}

public enum FacebookSessionDefaultAudience
{
	Friends
}

public class FacebookMeResult
{
	public string id;
	public string first_name;
	public string last_name;
}

public class FacebookFriend
{
	public string id;
	public string name;
}

public class FacebookFriendsResult
{
	public List<FacebookFriend> data;
}

// The plug-in's events; the stand-in raises them during the call that causes them.
public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<Prime31.P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<Prime31.P31Error> reauthorizationFailedEvent;
	public static event Action<bool> facebookComposerCompletedEvent;

	internal static void raiseLoginFailed(string message) { if (loginFailedEvent != null) loginFailedEvent(new Prime31.P31Error { message = message }); }
	internal static void raiseReauthorizationFailed(string message) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(new Prime31.P31Error { message = message }); }
}

// There is no Facebook account here: logins and reauthorizations fail, dialogs are not shown.
public static class FacebookAndroid
{
	const string NoAccount = "no Facebook account on this device";

	public static void init(bool printDebug) { }

	public static void loginWithReadPermissions(string[] permissions) { FacebookManager.raiseLoginFailed(NoAccount); }

	public static void reauthorizeWithReadPermissions(string[] permissions) { FacebookManager.raiseReauthorizationFailed(NoAccount); }

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience) { FacebookManager.raiseReauthorizationFailed(NoAccount); }

	public static void logout() { }

	public static void showDialog(string dialogType, Dictionary<string, string> options) { }
}
