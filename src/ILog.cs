/// <summary>
/// Receives the game's log messages.
/// </summary>
public interface ILog
{
	void Log(string message);
	void LogError(string message);
}
