/// <summary>
/// Platform details the services need; also the clock the scheduler runs on.
/// </summary>
public interface IPlatformStuff : IPlatformTime
{
	string getCurrentLocale();
	string getDeviceId();
}
