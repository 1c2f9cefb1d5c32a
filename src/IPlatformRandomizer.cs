/// <summary>
/// Platform source of random floats and of indices between two bounds.
/// </summary>
public interface IPlatformRandomizer
{
	float random();
	int randomIndex(int minimum, int maximum);
}
