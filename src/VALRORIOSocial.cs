/*
 * Static gateway to the Facebook plugin for login, permission upgrades, Graph requests and Open
 * Graph or image posts. Login state lives in three persisted flags on
 * StatisticsController.instance.sharedData (isFBLogin, isFBTryLogin, isFBPublish), and saveStorage
 * follows each change. init subscribes to the plugin's events and revalidates any stored session.
 * login requests read access, and the private isReauthorize flag lets a successful session open
 * chain into a publish-permission request. Results reach the game through the static onLogin,
 * onLoginError, onReauthorization and onImagePosted callbacks.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;

using System;
using Prime31;

public class VALRORIOSocial
{
    public static Action onLogin;
    public static Action onLoginError;
    public static Action onReauthorization;
    public static Action<bool> onImagePosted;
    
	public const string ApplicationURL = "http://game.example/";
	/// <summary>
	/// Template for the Open Graph object URL that is appended to fbPandaSite. {0} is the cleaned
	/// object name, {1} the lowercased type, {2} the cleaned image path and {3} the namespace; the
	/// doubled braces come out as literal braces.
	/// </summary>
	public const string OGServerQuery = "?version=1&data={{\"title\":[\"server\",\"{0}.title\"],\"type\":\"{3}:{1}\",\"image\":\"/s/i/og/{2}\",\"descr\":[\"server\",\"{0}.description\"]}}";
    /// <summary>
    /// Used only as a reachability probe by checkSessionValidityOnServer; any status other than 200
    /// counts as offline.
    /// </summary>
    public const string URLForCheckInternet = "http://www.apple.com";
    
    public enum OGActions
    {
        Complete_Mission,
        Earn,
        Encounter,
        Start_Defending
    }
    
    public enum OGTypes
    {
        Tower,
        Achievement,
        NewEnemy,
        Region
    }
    
    private static string fbPandaSite_ = string.Empty;
    /// <summary>
    /// Read from the build configuration on first use and kept in the backing field.
    /// </summary>
    private static string fbPandaSite
    {
        get
        {
            if(fbPandaSite_ == string.Empty)
            {
                fbPandaSite_ = TheGame.buildConfiguration.fbPandaSite;
            }
            return fbPandaSite_;
        }
    }
    private static string fbNamespace_ = string.Empty;
    private static string fbNamespace
    {
        get
        {
            if(fbNamespace_ == string.Empty)
            {
                fbNamespace_ = TheGame.buildConfiguration.fbNamespace;
            }
            return fbNamespace_;
        }
    }
    
    /// <summary>
    /// Starts true so a plain login does not ask for publish rights. login(true) clears it, and the
    /// next session open then calls ReauthorizePublish, which sets it back so the request goes out
    /// once.
    /// </summary>
    private static bool isReauthorize = true;
    
    #region Interface
    
    public static bool isLogin()
    {
        // True if the saved flag is set or PlayerPrefs holds the FBAccessTokenInformationKey
        // entry, so it can be true before any server check has run.
        bool result = StatisticsController.instance.sharedData.isFBLogin || PlayerPrefs.HasKey("FBAccessTokenInformationKey");
        Debug.Log("Is login - " + (result ? "true" : "false"));
        return result;
    }
    public static void isFriendsAccess(Action<bool> onComplete)
    {
        Debug.Log("isFriendsAccess");
            // Asks the server for the session's permissions; an error or a null list reports
            // false, otherwise true only if user_friends is present.
            Facebook.instance.getSessionPermissionsOnServer((string error, List<string> permissions) =>
            {
                if(String.IsNullOrEmpty(error) && permissions != null)
                {
                    onComplete(permissions.Exists((obj) => obj.ToString() == "user_friends"));
                }
                else
                {
                    Debug.Log(error);
                    onComplete(false);
                }
            });
    }
    
    public static bool isPublish()
    {
        return StatisticsController.instance.sharedData.isFBPublish;
    }
    
    public static void init()
    {
        // listen for facebook events
        FacebookManager.sessionOpenedEvent += onFacebookSessionOpened;
        FacebookManager.loginFailedEvent += onFacebookSessionOpenError;
        FacebookManager.reauthorizationSucceededEvent += onReauthorizationSucceeded;
        FacebookManager.reauthorizationFailedEvent += onReauthorizationFailed;

        FacebookManager.facebookComposerCompletedEvent += onFacebookImagePosted;
        
        FacebookAndroid.init(true);
        
        // Runs when logged in or when an attempt was left pending. A valid session without publish
        // rights calls login(true) to obtain them. An invalid session with no pending attempt logs
        // out and logs in again. An invalid session with an attempt still pending clears all three
        // flags. For example, with no flag, no token and isFBTryLogin true, the check answers
        // false at once and the flags are reset. The trailing true treats an offline device as
        // having a valid session.
        if(isLogin() || StatisticsController.instance.sharedData.isFBTryLogin)
        {
            // Try to login, if we have session
            checkSessionValidityOnServer((obj) =>
            {
                if(obj)
                {
                    Debug.Log("Session is validate!");
                    if(!isPublish())
                    {
                        login(true);
                    }
                }
                else
                {
                    Debug.Log("Session not validate!");
                    if(!StatisticsController.instance.sharedData.isFBTryLogin)
                    {
                        login(true,true);
                    }
                    else
                    {
                        StatisticsController.instance.sharedData.isFBLogin      = false;
                        StatisticsController.instance.sharedData.isFBTryLogin   = false;
                        StatisticsController.instance.sharedData.isFBPublish    = false;
                        StatisticsController.instance.saveStorage();
                    }
                }
                
            },true); 
        }
    }
    
    public static void login(bool requestReauth = false, bool withPreLogout = false)
    {
        // Each call marks a pending attempt; isFBLogin is set only once a session opens.
        StatisticsController.instance.sharedData.isFBTryLogin = true;
        
        StatisticsController.instance.saveStorage();
        
        // Drops the publish flag and logs out first, so the old session is closed before the new
        // read request.
        if(withPreLogout)
        {
            StatisticsController.instance.sharedData.isFBPublish = false;
                    StatisticsController.instance.saveStorage();
            FacebookAndroid.logout();
        }
        
        // Only ever clears isReauthorize; passing false leaves it unchanged, so a publish request
        // set up by an earlier call still runs.
        if(requestReauth)
        {
            isReauthorize = false;
        }

            FacebookAndroid.loginWithReadPermissions(new string[]{"user_friends"});
    }
    
    public static void ReauthorizePublish()
    {
        // isFBPublish is set true before any request is made, even when isReauthorize blocks the
        // request. onReauthorizationFailed and the permission check in onReauthorizationSucceeded
        // later correct it.
        if(!StatisticsController.instance.sharedData.isFBPublish)
        {
            StatisticsController.instance.sharedData.isFBPublish = true;
            StatisticsController.instance.saveStorage();
        }
        
        Debug.Log("Request reauth");
        if(!isReauthorize)
        {
            isReauthorize = true;
            FacebookAndroid.reauthorizeWithPublishPermissions(new string[]{"publish_actions"},
                                                              FacebookSessionDefaultAudience.Friends);
        }
    }
    public static void ReauthorizeFriends()
    {
        Debug.Log("Request friends reauth");
        FacebookAndroid.reauthorizeWithReadPermissions(new string[]{"user_friends"});
    }
    
    public static void openFacebookGroup()
    {
        Application.OpenURL(TheGame.buildConfiguration.fbGroupUrl);
    }
    #endregion
    #region Event handlers
    private static void onFacebookSessionOpened()
    {
        // Only a pending attempt is promoted to a login; a session opened without one leaves the
        // flags unchanged.
        if(StatisticsController.instance.sharedData.isFBTryLogin)
        {
            StatisticsController.instance.sharedData.isFBLogin      = true;
            StatisticsController.instance.sharedData.isFBTryLogin   = false;
            StatisticsController.instance.saveStorage();
        }
        
        Debug.Log("Login success");
        
        SharedData sharedData = StatisticsController.instance.sharedData;
        // Profile and friends are fetched only while no user id is stored. onMeResult stores the
        // id, so later logins skip both requests.
        bool isNewLogin = string.IsNullOrEmpty(sharedData.facebookUserId);
        
        if(isNewLogin)
        {
            // me
            getMe(onMeResult);
    
            // friends
            getFriends(onMyFriendsResult);
        }
        
        // isReauthorize is false only after login(true), so this step chains the read login into
        // the publish request.
        if(!isReauthorize)
        {
            ReauthorizePublish();
        }

        if(onLogin != null)
        {
            onLogin();
        }
    }
    
    private static void onFacebookSessionOpenError(Prime31.P31Error error)
    {
        Debug.Log("FB login error: " + error.message);
        // The failed attempt is no longer pending.
        StatisticsController.instance.sharedData.isFBTryLogin = false;
        StatisticsController.instance.saveStorage();
        if(onLoginError != null)
        {
            onLoginError();
        }
    }
    
    private static void onFacebookImagePosted(bool result)
    {
        if(onImagePosted != null)
        {
            onImagePosted(result);
        }
    }
    
    private static void onReauthorizationSucceeded()
    {
        Debug.Log("Reauthorization success");
        // Sets the stored publish flag to whether the server lists publish_actions; on an error or
        // a null list the flag is left as it was.
        Facebook.instance.getSessionPermissionsOnServer((string error, List<string> permissions) =>
        {
            if(String.IsNullOrEmpty(error) && permissions != null)
            {
                StatisticsController.instance.sharedData.isFBPublish = permissions.Exists((obj) => obj.ToString() == "publish_actions");
                StatisticsController.instance.saveStorage();
            }
        });
        if(onReauthorization != null)
        {
            onReauthorization();
        }
    }

    private static void onReauthorizationFailed(Prime31.P31Error error)
    {
		Debug.Log("FB publish error: " + error.message);
        // Any publish failure clears the flag, which makes isPublish block FacebookPostAction and
        // FacebookPostImage.
        StatisticsController.instance.sharedData.isFBPublish = false;
        StatisticsController.instance.saveStorage();
    }
    
    #endregion
    #region Graph requests / responses
    
    public static void getMe(Action<string, FacebookMeResult> completionHandler)
    {
        // A null completionHandler discards the response. Errors are passed on with a null result;
        // success decodes the JSON into FacebookMeResult.
        Facebook.instance.graphRequest("me", (error, obj) =>
        {
            if (completionHandler == null)
                return;

            if (error != null)
            {
                completionHandler(error, null);
                return;
            }

            var me = Json.decodeObject<FacebookMeResult>(obj);
            completionHandler(null, me);
        });
    }

    public static void getFriends(Action<string, FacebookFriendsResult> completionHandler)
    {
        // Same flow as getMe, decoding the friends list instead.
        Facebook.instance.graphRequest("me/friends", (error, obj) =>
        {
            if (completionHandler == null)
                return;

            if (error != null)
            {
                completionHandler(error, null);
                return;
            }

            var me = Json.decodeObject<FacebookFriendsResult>(obj);
            completionHandler(null, me);
        });
    }

    private static void onMeResult(string error, FacebookMeResult me)
    {
        if (error != null)
            return;

        SharedData sharedData = StatisticsController.instance.sharedData;
        sharedData.facebookUserId = me.id;

        Debug.Log("Facebook user ID: " + sharedData.facebookUserId);
    }

    private static void onMyFriendsResult(string error, FacebookFriendsResult friends)
    {
        if (error != null)
            return;

        SharedData sharedData = StatisticsController.instance.sharedData;

        // The friend count is sent as a statistics event only while isFBFriendsSent is false,
        // which is then set in sharedData.
        if (!sharedData.isFBFriendsSent)
        {
            sharedData.isFBFriendsSent = true;
            Stat.instance.sendEvent(new StatEvent("facebook.friends", 1, null, null, null, null, friends.data.Count));
        }
    }

	#endregion

	#region PublishBlock

	//Post Action with OG objects
	//objName: for what object need execute action with action
	//imagePath: image of object
	public static void FacebookPostAction(OGActions action,
	                                        OGTypes type,
	                                        string objName,
	                                        string imagePath,
                                            bool no_feed_story = false)
	{
		// Needs both a login and publish rights; otherwise nothing is sent and no callback runs.
		if(!isLogin() || !isPublish())
		{
			return;
		}

		// Underscores are removed and text lowercased in the object name and image path, so
		// "Fire_Tower" becomes "firetower". The type goes in as its lowercased enum name, so
		// NewEnemy becomes "newenemy".
		string requestObjectUrl = fbPandaSite + string.Format(OGServerQuery,
                                                              objName.Replace("_",String.Empty).ToLower(),
			                                                    OGObjectsCorrection(type),
                                                              imagePath.Replace("_",String.Empty).ToLower(),
                                                              fbNamespace);

		var paramForOG = new Dictionary<string, object>()
        {
            {OGObjectsCorrection(type), requestObjectUrl}
        };

        // The action keeps its underscores, so Complete_Mission posts to
        // "me/<namespace>:complete_mission". The only parameter is keyed by the lowercased type,
        // with the object URL as its value.
        string actionLink = "me/" + fbNamespace + ":" + OGObjectsCorrection(action);

        Debug.Log("FB post action: " + actionLink);
        Debug.Log("FB server query: " + requestObjectUrl);
        
		// Errors are only logged; the caller gets no result from this post.
		Facebook.instance.graphRequest(actionLink, HTTPVerb.POST, paramForOG,
		                               (arg1, arg2) => 
		                                    {
			                                    if(!String.IsNullOrEmpty(arg1))
			                                    {
			                                            Debug.LogError("OG Error Post: " + arg1);
			                                    }
		                                    }
		                              );
	}

	//Post image
	//imageTex: image to post
	//post: text to post
	public static void FacebookPostImage(Texture2D imageTex,
                                         string pathToImage,
	                                        string post)
	{
		if (!isLogin() || !isPublish())
		{
			return;
		}

        // With the flag false, the else branch runs: the texture is encoded to PNG and posted with
        // the text, a newline and ApplicationURL.
        bool isFacebookComposer = false;

        if (isFacebookComposer)
        {
            Debug.Log("Only iPhone can use Facebook composer!");
        }
        else
        {
			Facebook.instance.postImage(imageTex.EncodeToPNG(), post + '\n' + ApplicationURL, (arg1, arg2)=>
			                            {
				                            // A non-empty error reports false through
				                            // onImagePosted; otherwise it reports true.
				                            if(!String.IsNullOrEmpty(arg1))
							               	{
							                   	Debug.Log("Post Image Error: " + arg1);
							                   	if(onImagePosted != null)
							                   	{
							                       	onImagePosted(false);
							                   	}
											}
											else
							               	{
							                   	if(onImagePosted != null)
							                   	{
						                       		onImagePosted(true);
							                   	}
							               	}
			                            });
        }
    }

	//This codes for checking current session which stored on Facebook servers
    public static void checkFBConnectionWithFriends(Action<bool> onResult, bool answerOnOffline = true)
    {
		Debug.Log("CheckFB");
        // Answers true only for a valid session that also has user_friends. The permission query
        // runs only after a valid session, so an invalid one answers false without a second
        // request.
        checkSessionValidityOnServer((result) =>
                                     {
        	                            Debug.Log("CheckFB: " + result.ToString());
                                        if(result)
                                        {
                                            isFriendsAccess((isFriends) =>
                                                            {
                                                                result = result && isFriends;
                                                                onResult(result);
                                                            });
                                        }
                                        else
                                        {
                                            onResult(result);
                                        }
                                     }, answerOnOffline);
    }
    
    public static void checkSessionValidityOnServer(Action<bool> completionHandler, bool answerOnOffline = true)
    {
        Debug.Log("Check session validity!");
        // With no stored login it answers false at once, without any network request.
        if(!isLogin())
		{
			completionHandler(false);
            return;
		}
        
        // The probe comes first: status 200 hands the decision to the plugin's server-side session
        // check, and any other code answers answerOnOffline. With the default true, an offline
        // device keeps its session. Both branches reach completionHandler through
        // HomeThreadHelper.execute.
        AsyncHttpRequest checkRequest = new AsyncHttpRequest(AsyncHttpRequest.Method.GET, URLForCheckInternet);
		checkRequest.callback = (AsyncHttpRequest request, int code, string body) => 
        {
            if(code == 200)
			{
                HomeThreadHelper.execute((obj) => 
                {
                    Debug.Log("FB Plugin check session validity");
                    Facebook.instance.checkSessionValidityOnServer(completionHandler);
                });
			}
			else
			{
                HomeThreadHelper.execute((obj) =>
                {
                    completionHandler(answerOnOffline);
                });
			}
        };
        TheGame.httpClient.asyncSend(checkRequest);
	}

    public static void getUserPhoto(string userId, Action<Texture2D> onComplete)
    {
        Facebook.instance.fetchProfileImageForUserId(userId, onComplete);
    }
	
	public static void InviteFriends()
    {
        Dictionary<string, string> inviteData = new Dictionary<string, string>()
        {
            {"message", TheGame.localization.getLocalizedString("[Facebook/InviteMessage]")},
            {"title", "Select friends..."}
        };
        // Opens the plugin's apprequests dialog with the localized invite message and a fixed
        // title.
        FacebookAndroid.showDialog("apprequests", inviteData);
    }
	#endregion
	#region Private
	private static string OGObjectsCorrection(OGActions action)
	{
		return OGObjectsCorrection(action.ToString());
	}
	
	private static string OGObjectsCorrection(OGTypes type)
	{
		return OGObjectsCorrection(type.ToString());
	}
	
	/// <summary>
	/// Only lowercases, so underscores survive here; FacebookPostAction strips them just from
	/// object names and image paths.
	/// </summary>
	private static string OGObjectsCorrection(string str)
	{
		return str.ToLower();
	}

	#endregion
}
