/// <summary>
/// Registration data: device name and id, push and auth tokens, social ids, souls purchased, top
/// levels and an environment string.
/// </summary>
public class PandaRegistrationContext
{
    public string deviceName { get; set; }

    public string deviceId { get; set; }
    
    public string pushToken { get; set; }
    
    public string authToken { get; set; }
    
    public string facebookId { get; set; }
    
    public string gameCenterId { get; set; }

    public int totalSoulsPurchased { get; set; }

    public int topLevels { get; set; }

    public string environment { get; set; }
}
