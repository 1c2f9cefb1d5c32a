/// <summary>
/// Read-only store of binary files (texture data).
/// </summary>
public interface IStorage
{
	bool fileExists(string fileName);
	byte[] readFile(string fileName);
}
