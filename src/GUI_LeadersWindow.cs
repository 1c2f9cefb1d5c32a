/*
 * Abstract base for one network's leaderboard tab. Open shows a wait icon, checks the internet
 * connection, then asks the subclass whether the network session can be used, showing the offline
 * or login panel when either check fails. UpdateLeadersTable requests scores for the level, or for
 * all levels when levelName is empty. If the user's listed score is below the local stars, it
 * resends the local scores and asks again, up to three times. Subclasses supply the connection
 * check, login and network id.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GUI_LeadersWindow : MonoBehaviour 
{
	public GameObject tableGO;
	public GameObject shouldLoginGO;
	public GameObject unconnectionGO;
	public GUI_NinePath_Button loginButton;
	public GameObject waitIcon;

	/// <summary>
	/// Resends left before the table is shown as it is; reset to 3 each time the network check in
	/// Open succeeds.
	/// </summary>
	private int RequestAttempt;
	private const int RequestAttemptDefault = 3;
	protected string levelName;

	protected abstract void CheckConnection(System.Action<bool> onResult);
	protected abstract void Login();
	protected abstract LeaderboardAggregator.Network GetLeadersNetwork();

	protected virtual void Start() 
	{
		loginButton.onClick += clickLoginButton;
	}

	public virtual void Open(string lvlName)
	{
		gameObject.SetActive(true);

		waitIcon.SetActive(true);
		tableGO.SetActive(false);
		shouldLoginGO.SetActive(false);
		unconnectionGO.SetActive(false);

		levelName = lvlName;

		var checker = new InternetChecker(TheGame.httpClient);
		// The result is moved onto the main thread through HomeThreadHelper before any GameObject
		// is touched. The log line is written whatever the answer is.
		checker.CheckConnection(answer=>HomeThreadHelper.execute(obj=>
		    {
		        Debug.Log("connection ok");
		        if(answer)
		        {
		            CheckConnection(isConnection=>
		            {
		                if(isConnection)
		                {
		                    shouldLoginGO.SetActive(false);
		                    RequestAttempt = RequestAttemptDefault;
		                    UpdateLeadersTable();
		                }
		                else
		                {
		                    waitIcon.SetActive(false);
		                    tableGO.SetActive(false);
		                    shouldLoginGO.SetActive(true);
		                }
		            });
		        }
		        else
		        {
		            unconnectionGO.SetActive(true);
		            shouldLoginGO.SetActive(false);
		            waitIcon.SetActive(false);
		        }
		    }));
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	#region уровень

	protected void UpdateLeadersTable()
	{
		// An empty level name compares against TotalStars, and a null star count is treated as 0.
		int? currentStars = levelName == string.Empty ? StatisticsController.instance.TotalStars : StatisticsController.instance.levelStars(levelName);
		if (currentStars == null) {
			currentStars = 0;
		}

		ILeaderboardModel leaderboard = TheGame.leaderboard.getLeaderboard(GetLeadersNetwork());
		if(levelName == string.Empty) 
		{
			leaderboard.requestScoreForAllLevels(
				(friends, friend, position) => 
			{
				// When the stars don't match, this resends the scores, and the RequestContext
				// calls UpdateLeadersTable again once every send has answered. After three resends
				// the table is filled whatever the scores are.
				if(RequestAttempt > 0 && !CheckStars(currentStars.Value, friends, friend)) 
				{
					RequestAttempt--;
					SendScores(levelName);
				}
				else
				{
					waitIcon.SetActive(false);
					shouldLoginGO.SetActive(false);
					tableGO.SetActive(true);
					FillTable(friends, friend, position);
				}
			});
		}
		else 
		{
			leaderboard.requestScoreForLevel(TheGame.instance.objectsLibrary.GetLevelIndexByName(levelName), 
			                                 (friends, friend, position) => { 
                                                 if(RequestAttempt > 0 && !CheckStars(currentStars.Value, friends, friend)) 
                                                 {
                                                     RequestAttempt--;
                                                     SendScores(levelName);
                                                 }  
                                                 else
                                                 {
                                                     waitIcon.SetActive(false);
                                                     shouldLoginGO.SetActive(false);
                                                     tableGO.SetActive(true);
                                                     FillTable(friends, friend, position);
                                                 }
                                             } );

		}
	}

	private void FillTable(List<FriendScore> friends, Friend friend, int position)
	{
		GUI_LeadersTable.LeaderInfo[] leaders  = null;
		leaders = GUI_LeadersTable.LeaderInfo.ConvertToLeaderInfo(friends, friend);
		tableGO.GetComponent<GUI_LeadersTable>().ClearTable();
		// Photos are loaded only for the Facebook network.
		tableGO.GetComponent<GUI_LeadersTable>().FillTable(leaders, position, GetLeadersNetwork() == LeaderboardAggregator.Network.Facebook);
	}

	/// <summary>
	/// Counts pending setScoreForLevel calls. Each result, whether or not it has an error, lowers
	/// the count, and onAllReceived fires when the count gets back to zero.
	/// </summary>
	private class RequestContext
	{
		private int requestCount_;

		public System.Action onAllReceived { get;set; }

		public RequestContext()
		{
		}


		public void AddRequest() {
			requestCount_ ++;
		}

		public void onSetScoreResult(string error) {
			requestCount_--;
			if(requestCount_ == 0) {
				onUpdateDone();
			}
		}

		private void onUpdateDone() {
			if(onAllReceived != null) {
				onAllReceived();
			}

		}
	}

	private void SendScores(string level)
	{
		int requestCount = 0;
		var context = new RequestContext();
		context.onAllReceived += UpdateLeadersTable;
		// An empty level sends every library level; otherwise only the named one.
		if(level == string.Empty) {
			foreach(var lvl in TheGame.instance.objectsLibrary.levels) 
			{
				SendScore(lvl.levelName, context);
			}
		} else 
		{
			SendScore(level, context);
		}
	}

	private void SendScore(string lvlName, RequestContext context)
	{
		int? lvlStars = StatisticsController.instance.levelStars(lvlName);
		if(lvlStars == null) {
			lvlStars = 0;
		}
		// Only levels with at least one star are sent and counted.
		if(lvlStars > 0) 
		{
			context.AddRequest();
			ILeaderboardModel leaderboard = TheGame.leaderboard.getLeaderboard(GetLeadersNetwork());
			leaderboard.setScoreForLevel(TheGame.instance.objectsLibrary.GetLevelIndexByName(lvlName), lvlStars.Value, false, context.onSetScoreResult);
		}
	}

	private bool CheckStars(int currentStars, List<FriendScore> friends, Friend friend)
	{
		// Zero local stars counts as already up to date, so nothing is resent. Otherwise the
		// result is true only if the user appears and each of their entries has at least the local
		// stars; for example, local 12 against 10 listed gives false.
		if(currentStars == 0) 
		{
			return true;
		}
		bool userFinded = false;
		for(int i = 0; i < friends.Count; i++) 
		{
			if(friends[i].friend.id == friend.id) 
			{
				userFinded = true;
				if(friends[i].score < currentStars) 
				{
					return false;
				}
			}
		}

		return userFinded;
	}

	#endregion уровень
	
	private void clickLoginButton()
	{
		Login();
	}


}
