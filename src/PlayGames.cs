/*
 * Wraps the Play Games plugin behind IGameService: calls go out through PlayGameServices and
 * results come back through GPGManager events. Authenticate wires those events to private
 * handlers, which update StatisticsController's connection flag and then raise the public
 * onAuthenticate, onAuthenticateFailed and onSignOut callbacks. Init starts with a silent sign-in.
 * Achievement progress is sent either as a full unlock or as step increments measured against a
 * lazily cached metadata list. The show methods start sign-in first when the user is signed out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayGames : IGameService {
    private const string URLToShare = "http://game.example";

    #region IGameService implementation
    public void Init()
    {
        Authenticate (true);
    }

    /// <summary>
    /// Asked of the plugin on every read rather than cached, so ShowAchievements and
    /// ShowLeaderboard decide on the current sign-in state.
    /// </summary>
    public bool IsAvaliable
    {                
        get {
            return PlayGameServices.isSignedIn();
        }
    }

    public void Authenticate()
    {
        Authenticate (false);
    }

    public void Authenticate(bool isSilent)
    {
        // listen for events
        GPGManager.authenticationSucceededEvent -= onAuthenticateSuccess;
        GPGManager.authenticationSucceededEvent += onAuthenticateSuccess;
        GPGManager.authenticationFailedEvent -= onAuthenticateFail;
        GPGManager.authenticationFailedEvent += onAuthenticateFail; 
        GPGManager.userSignedOutEvent -= onSignOutEvent;
        GPGManager.userSignedOutEvent += onSignOutEvent;

        // The remove-then-add pairs above keep exactly one subscription per event however often
        // Authenticate runs. isSilent chooses the plugin's silent attempt, which Init uses, over
        // the interactive sign-in.
        if(isSilent)
        {
            PlayGameServices.attemptSilentAuthentication();
        }
        else
        {
            PlayGameServices.authenticate();
        }
    }

    private void onAuthenticateSuccess(string userId)
    {
        Debug.Log("Play service is authenticate");
        StatisticsController.instance.isGameCenterConnected = true;
        if(onAuthenticate != null)
        {
            onAuthenticate();
        }
    }
    
    private void onSignOutEvent()
    {
        Debug.Log("Play service sign out");
        StatisticsController.instance.isGameCenterConnected = false;
        if(onSignOut != null)
        {
            onSignOut();
        }
    }

    private void onAuthenticateFail(string error)
    {
        Debug.Log("Play service authenticate is failed: " + error);
        if(onAuthenticateFailed != null)
        {
            onAuthenticateFailed();
        }
    }
    
    public void SignOut()
    {
        // remove listeners
        GPGManager.authenticationSucceededEvent -= onAuthenticateSuccess;
        GPGManager.authenticationFailedEvent -= onAuthenticateFail;

        // sign out now
        PlayGameServices.signOut();
    }
    
    public Action onAuthenticate
    {
        get;
        set;
    }   
    
    public Action onAuthenticateFailed
    {
        get;
        set;
    }

    public Action onSignOut
    {
        get;
        set;
    }

    /// <summary>
    /// Only a value of 100 or more unlocks the achievement; partial percentages send nothing, so
    /// stepped achievements need the three-argument overload.
    /// </summary>
    public void ReportAchievement(string achieveId, float percent)
    {
		if(percent >= 100)
	    {
		    PlayGameServices.unlockAchievement(achieveId, false);
		}
    }

	private List<GPGAchievementMetadata> achievements_;
	/// <summary>
	/// Loaded from the plugin on first read and cached. If the plugin returns null, the field stays
	/// null and the next read asks again. Each entry is logged once, when the list is loaded.
	/// </summary>
	private List<GPGAchievementMetadata> achievements
	{
		get
		{
			if(achievements_ == null)
			{
				achievements_ = PlayGameServices.getAllAchievementMetadata();
                if(achievements_ != null)
                {
                    Debug.Log("Achieves count: " + achievements_.Count);
                }
                else
                {
                    Debug.Log("Achieves is null!");
                    return achievements_;
                }
                
                foreach(var achieve in achievements_)
				{
				    Debug.Log(string.Format("Achieve ident: {0}, numberOfSteps: {1}, progress: {2}, completedSteps: {3}", achieve.achievementId,
                                                achieve.numberOfSteps,
                                                achieve.progress,
                                                achieve.completedSteps));
				}
			}
			
			return achievements_;
		}
	}
	
	public void ReportAchievement(string achieveId, int achieveValue, int totalValue)
	{
        if(achievements != null && achievements.Count > 0)
		{
			var achieve =  achievements.Find((obj) => obj.achievementId == achieveId);
			if(achieve == null)
			{
				return;
			}
			// The plugin increments by a delta, so the new absolute value is turned into a step
			// difference, e.g. 7 reported against 4 completed sends 3. Lower or equal values send
			// nothing. The cached count is updated after each increment, so repeated reports are
			// measured against the last reported value.
			var prevValue = achieve.completedSteps;
			
			if(achieveValue > prevValue)
		    {
                PlayGameServices.incrementAchievement(achieveId, achieveValue - prevValue);
                achieve.completedSteps = achieveValue;
		    }
		}
	}

    public void ReportLeaderboard(string leaderboardId, int score)
    {
        PlayGameServices.submitScore(leaderboardId, score);
    }
 
    /// <summary>
    /// When signed out this only starts sign-in; unlike ShowLeaderboard, it does not open the list
    /// after the sign-in succeeds.
    /// </summary>
    public void ShowAchievements()
    {
        if(!IsAvaliable) // if not authenticate -> authenticate
        {
            Authenticate();
        }
        else // if authenticate -> show achievements
        {
            PlayGameServices.showAchievements();
        }
    }
    
    public void ShowLeaderboard()
    {
        // Removing itself first keeps at most one pending subscription. When signed out, it
        // subscribes and starts sign-in; after success, onAuthenticate calls it again, it
        // unsubscribes, finds the user signed in and shows the leaderboards. After a failed
        // sign-in the subscription stays until the next call.
        onAuthenticate -= ShowLeaderboard;
        if(!IsAvaliable) // if not authenticate -> authenticate
        {
            onAuthenticate += ShowLeaderboard; 
            Authenticate();
        }
        else // if authenticate -> show leaderboards
        {
            PlayGameServices.showLeaderboards();
        }
    }
    
    public void InviteFriends()
    {
        PlayGameServices.showShareDialog (TheGame.localization.getLocalizedString ("[Facebook/InviteMessage]"), URLToShare);
    }

    public LeaderboardAggregator.Network GetLeaderboardNetwork()
    {
        return LeaderboardAggregator.Network.GameService;
    }
    #endregion
}
