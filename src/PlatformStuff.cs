/*
 * Supplies the local clock, the Unity device identifier, and a locale string derived from the
 * system language.
 */
using UnityEngine;
using JsonFx.Json;
using System;

public class PlatformStuff : IPlatformTime, IPlatformStuff
{
	public DateTime now { get { return DateTime.Now; } }
	
	public string getCurrentLocale() { return languageToLocale(Application.systemLanguage); }
	public string getDeviceId() { return SystemInfo.deviceUniqueIdentifier; }
	
	static private string languageToLocale(SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.Russian: return "ru_RU";
			case SystemLanguage.French: return "fr_FR";
			case SystemLanguage.German: return "de_DE";
			case SystemLanguage.Spanish: return "es_ES";
			case SystemLanguage.Italian: return "it_IT";
			case SystemLanguage.Portuguese: return "pt_PT";
		}
		
		// Every language without a case above, English included, falls back to en_US.
		return "en_US";		
	}		
}
