/// <summary>
/// Ad settings for tapjoy and vungle: whether to show ads, whether to show them to paying players,
/// skipping, and minimum level or period thresholds.
/// </summary>
public class ServicesConfig
{
    public bool tapjoyShow;
    public bool tapjoyShowForPaying;
    public bool tapjoyShowTwice;
    public int tapjoyShowMinLevel;

    public bool vungleShow;
    public bool vungleShowForPaying;
    public bool vungleSkippable;
    public int vungleAdvPeriodMin;
    public int vungleShowMinLevel;
}
