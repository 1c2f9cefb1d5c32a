using UnityEngine;

public class DeviceInformation : IDeviceScreen, IDeviceInformation
{
	public DeviceInformation()
	{
		// The screen size is read once at construction and does not follow later resolution
		// changes.
		screenWidth = Screen.width;
		screenHeight = Screen.height;   
	}
	
	/// <summary>
	/// Nothing sets this value, so it keeps its default.
	/// </summary>
	public InternalIPhoneGeneration iPhoneGeneration
	{
		get; private set;   
	}
	
	public int screenWidth
	{
		get; private set;   
	}
	
	public int screenHeight
	{
		get; private set;   
	}
   
}
