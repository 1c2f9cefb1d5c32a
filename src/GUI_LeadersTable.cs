/*
 * Lays out leaderboard rows under the "Leaders" child. If the user's index is below firstGroup +
 * secondGroup, one group of that size is drawn from the top. Otherwise the top firstGroup rows are
 * drawn, then the divider, then secondGroup rows near the user. Rows stack downward along local z
 * by lineHeight, and LeaderInfo turns friend scores into rows, marking the current user by id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GUI_LeadersTable: MonoBehaviour 
{
	private const float divHeight = 24;
	private Transform leadersList_;

	public int firstGroup = 3;
	public int secondGroup = 3;

	private Transform leadersList { get{ 
			if(leadersList_ == null){ 
				leadersList_ = transform.FindChild("Leaders");
			}
			return leadersList_;
		} }
	private int TotalLeaders { get { return firstGroup + secondGroup; } }
	public GameObject divGO;
	private float currentHeightCoord;
	private bool _isUpdatePhoto;

	void Start () 
	{
		divGO.SetActive(false);
	}

	[System.Serializable]
	public class LeaderInfo 
	{
		public string name;
		public string userId;
		public int stars;
		public bool isUser;

		/// <summary>
		/// Builds one entry per friend score in the same order. isUser is true for every entry
		/// whose id matches me.id.
		/// </summary>
		public static LeaderInfo[] ConvertToLeaderInfo(List<FriendScore> allFriends, Friend me)
		{
			LeaderInfo[] result = new LeaderInfo[allFriends.Count];
			for(int i = 0; i < allFriends.Count; i++) 
			{
				LeaderInfo li = new LeaderInfo();
				li.name = allFriends[i].friend.name;
				li.userId = allFriends[i].friend.id;
				li.stars = allFriends[i].score;
				li.isUser = allFriends[i].friend.id == me.id;
				result[i] = li;
			}
			return result;
		}
	}

	public void FillTable(LeaderInfo[] leaders, int changePosition, bool isUpdatePhoto)
	{
		if(leaders == null) {
			return;
		}

		Debug.Log("Fill table. Count: " + leaders.Length);

		int userId = GetUserId(leaders);
		if(userId == -1) {
			// If the user is missing, index 0 is used, so the top group alone is drawn.
			Debug.LogError("User not found!");
			userId = 0;
		}

		_isUpdatePhoto = isUpdatePhoto;
		// With the defaults 3 and 3: a user at index 4 gets six top rows. A user at index 10 gets
		// three top rows, the divider, then indices 9 to 11 with the user in the middle. At index
		// 7 the second group starts at 5 instead.
		int firstCount = userId < TotalLeaders ? TotalLeaders : firstGroup;
		int firstFirstLeader = 0;

		int secondCount = firstCount == TotalLeaders ? 0 : secondGroup;
		int secondFirstLeader = 0;
		if(secondCount > 0)
		{
			secondFirstLeader = userId == TotalLeaders + 1 ? userId - 2 : userId - 1;
		}

		currentHeightCoord = 0;
		DrawGroup(leaders, firstFirstLeader, firstCount, changePosition);
		if(secondCount > 0)
		{
			DrawDiv();
			DrawGroup(leaders, secondFirstLeader, secondCount, changePosition);
		}

		divGO.SetActive(secondCount > 0);
	}

	private int GetUserId(LeaderInfo[] leaders)
	{
		return Array.FindIndex(leaders, leader=>leader.isUser);
	}

	public void ClearTable()
	{
		// Destroys children from last to first while walking the list by index.
		for (int i = leadersList.childCount - 1; i >= 0; i--)  
		{  
			GameObject.Destroy(leadersList.GetChild(i).gameObject);
		}  
	}

	private void DrawGroup(LeaderInfo[] leaders, int startId, int totalDraw, int changePosition)
	{
		int line = 1;
		// Stops at the end of the array, so a short list draws fewer rows.
		for(int i = startId; i < startId + totalDraw && i < leaders.Length; i++) 
		{
			GUI_LeaderLine newLeader = GUI_LeaderLine.CreateNewLine(i+1, 
				leaders[i].userId, leaders[i].name, leaders[i].stars, 
				leaders[i].isUser ? changePosition : 0, leaders[i].isUser, line%2 == 0, _isUpdatePhoto);

			newLeader.transform.parent = leadersList;
			newLeader.transform.localPosition = new Vector3(0, 0, currentHeightCoord);
			currentHeightCoord -= GUI_LeaderLine.lineHeight;
			line++;
		}
	}

	private void DrawDiv()
	{
		// After the last row, the coordinate already sits one line lower. Raising it by 24 puts
		// the divider half a 48-unit line below that row, and lowering it again means the next
		// group starts with no extra gap.
		currentHeightCoord += divHeight;
		divGO.transform.localPosition = new Vector3(0, 0, currentHeightCoord);
		currentHeightCoord -= divHeight;
	}
}
