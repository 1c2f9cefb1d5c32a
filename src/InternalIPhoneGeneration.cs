/// <summary>
/// iOS device generations the texture quality depends on; Unknown is the default for every other
/// device.
/// </summary>
public enum InternalIPhoneGeneration
{
	Unknown,
	iPhone3GS,
	iPodTouch4Gen
}
