/*
 * Builds a Store wired to the Android billing manager and the Google payment verifier, whatever
 * the platform, taking the log, service, HTTP client and scheduler from TheGame.
 */
using UnityEngine;

class StoreFactory 
{

	public StoreFactory()
	{
	}
	
	
	public Store create()
	{
		Store result = null;
		
		ILog log = TheGame.log;
		IStoreManager storeManager = null;
		IVerifyPaymentSender verifyPayment = null; 
		storeManager = new StoreManagerAndroid();
		verifyPayment = new GoogleVerifyPaymentSender(log, TheGame.pandaService, TheGame.httpClient, TheGame.scheduler, 
			PandaServiceFactory.createSerializer());

		result = new Store(storeManager, verifyPayment, log);
		
		return result;
	}
}
