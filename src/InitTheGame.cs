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
		
		TheGame.store.Create();
		AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
		AppsFlyer.trackAppLaunch();
	}


	void initAppTracking()
	{
	}
}
