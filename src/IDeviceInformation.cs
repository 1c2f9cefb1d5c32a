/// <summary>
/// Gives the device's iOS generation, Unknown elsewhere, and its screen height.
/// </summary>
public interface IDeviceInformation
{
	InternalIPhoneGeneration iPhoneGeneration {get;}
	int screenHeight {get;}
}
