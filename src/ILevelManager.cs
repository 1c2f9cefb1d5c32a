/// <summary>
/// Exposes the index of the current level as a read-only property.
/// </summary>
public interface ILevelManager
{
	int currentLevelIndex {get;}
}
