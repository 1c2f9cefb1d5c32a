/// <summary>
/// Holds build-wide settings as string properties: server and statistics endpoints, social and
/// store identifiers, version and bundle data, texture and OpenGL choices, and difficulty
/// modifiers. Every value is a string, including flags and numbers, so whoever reads one must parse
/// it. Three constants supply the paid, free and shareware game type strings, but no setter checks
/// a value against them.
/// </summary>
public class BuildConfiguration
{
    public const string GameTypePaid = "paid";
    public const string GameTypeFree = "free";
    public const string GameTypeShareware = "shareware";
	
    public string pandaServer { get; set; }

    public string gameType { get; set; }

    public string healthMod { get; set; }

    public string skilltreeMod { get; set; }

    public string easePlayDamage { get; set; }

    public string easePlayEnemyHealth { get; set; }

    public string flurryAPIkey { get; set; }
		
    public string pandaStatProject { get; set; }

    public string pandaStatSite { get; set; }

    public string fbNamespace { get; set; }

    public string fbPandaSite { get; set; }

    public string gcIdPrefix { get; set; }
    
    public string fbGroupUrl { get; set; }
    
    public string fbApplicationGroupUrl { get; set; }

    public string androidBillingPublicKey { get; set; }

    public string ubiquityContainer { get; set; }

    public string textureFormat { get; set; }

    public string versionCode { get; set; }

    public string versionText { get; set; }

    public string bundle { get; set; }
	
	public string applicationName { get; set; }

    public string itunesId { get; set; }

    public string openGlVersion { get; set; }

    public string version { get; set; }

    public string tapJoyAppId { get; set; }

    public string tapJoyKey { get; set; }

    public string isUseAPKExpension { get; set; }
}
