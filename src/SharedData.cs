/*
 * Holds app-wide settings and account flags as public fields with defaults: full effects volume,
 * half music volume, health bar on, an empty version and region list; the nullable dates stay null
 * until set.
 */
using System;
using System.Collections.Generic;

public class SharedData
{
	public string version = string.Empty;
	public int STORAGE_VERSION;
	public float sfxVolume = 1f;
	public float musicVolume = 0.5f;
	public bool enableHealthBar = true;
	public bool isGameCenterConnected;
	public bool isFBLogin;
	public bool isFBTryLogin;
	public bool isFBPublish;
	public bool isFBFriendsSent;
	public DateTime? firstStart;
	public DateTime lastLaunchDay;
	public string lastProfileName;
	public DateTime? lastVunglePlay;
	public List<String> BuyingRegions = new List<String>();

	public string pushToken;

	public string facebookUserId;
	public string gameCenterUserId;
}
