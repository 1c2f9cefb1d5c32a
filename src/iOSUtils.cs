/// <summary>
/// Reads the bundle and store id strings from TheGame.buildConfiguration; isIpad is true when the
/// bundle contains "HD", case-sensitively.
/// </summary>
public class iOSUtils
{
    public static string GetCFBundleVersion()
    {
        return TheGame.buildConfiguration.bundle;
    }

    public static string getApplicationITunesId()
    {
        return TheGame.buildConfiguration.itunesId;
    }

    public static bool isIpad
    {
        get
        {
            var bundle = GetCFBundleVersion();
            return bundle.Contains("HD");
        }
    }
}
