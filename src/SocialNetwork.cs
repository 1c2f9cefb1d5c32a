/// <summary>
/// The network whose scores the game server is asked for.
/// </summary>
public enum SocialNetwork
{
	Facebook,
	Gamecenter
}
