/// <summary>
/// Game mode data; modeType defaults to NormalType, "Softcore", and starsCount defaults to 3.
/// </summary>
public class GameModeSettings
{
    public string name = string.Empty;
    public string translation = string.Empty;
    public int modeId;
    public int soulsBonus;
	public string modeType = NormalType;
	public int starsCount = 3;

    public const string NormalType = "Softcore";
    public const string HardcoreType = "Hardcore";
}
