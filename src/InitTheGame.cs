using UnityEngine;

public class InitTheGame : MonoBehaviour
{
	void Awake ()
	{
		Application.targetFrameRate = 30;
	}
	
    void Start()
    {
		TheGame game = TheGame.instance;		

		if (TheGame.firstLaunch)
		{
			initServices();
		}
    }

	void initServices()
	{	
		Flurry.FlurryStartSession();
		initAppTracking();
#if UNITY_ANDROID
		VALRORIOSocial.init();
#endif
		
		// Registration brings the token that every score and leaders call of the game server waits for.
		SharedData shared = StatisticsController.instance.sharedData;
		TheGame.pandaService.register(new PandaRegistrationContext() { deviceId = TheGame.platformStuff.getDeviceId(), pushToken = shared.pushToken,
			facebookId = shared.facebookUserId, gameCenterId = shared.gameCenterUserId, topLevels = StatisticsController.instance.TotalStars,
			totalSoulsPurchased = StatisticsController.instance.getCounterValue(StatisticsController.Counters.SoulGainForInApp) });
		TheGame.store.Create();
		AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
		AppsFlyer.trackAppLaunch();
	}


	void initAppTracking()
	{
	}
}
