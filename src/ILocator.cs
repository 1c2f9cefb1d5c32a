/// <summary>
/// Looks up an object of type T by its name string.
/// </summary>
public interface ILocator<T>
{
	T byName(string name);
}
