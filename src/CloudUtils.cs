/// <summary>
/// Exposes the build configuration's ubiquity container and reports cloud as always available.
/// </summary>
static public class CloudUtils 
{
	static public string CloudIdentifier{
		get {
			return TheGame.buildConfiguration.ubiquityContainer;		}	
	}
	

	static public bool isCloudAvailable
	{
		get
		{
			return true;
		}
		 
	}
}
