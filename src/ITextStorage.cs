/// <summary>
/// Store of text files addressed by name.
/// </summary>
public interface ITextStorage
{
	bool fileExists(string fileName);
	string readTextFile(string fileName);
	void writeTextFile(string fileName, string content);
}
