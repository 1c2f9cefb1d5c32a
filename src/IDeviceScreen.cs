/// <summary>
/// Gives the width and height of the device screen, both read-only.
/// </summary>
public interface IDeviceScreen
{
	int screenWidth {get;}
	int screenHeight {get;}
}
