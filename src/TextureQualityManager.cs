/// <summary>
/// Works out which texture scales the build ships by probing storage for one test file per scale, 1
/// to 4. It then clamps requested scales to that range. Probing happens once in the constructor,
/// and minimumTextureSize and maximumTextureSize are fixed after that. A request of 0 picks a scale
/// from device information first.
/// </summary>
public class TextureQualityManager : ITextureQualityManager
{
    public TextureQualityManager(IStorage storage, IDeviceInformation deviceInformation, string customTestTemplate = null)
    {
        if(customTestTemplate != null)
        {
            testPathTemplate = customTestTemplate;
        }
        storage_ = storage;
        deviceInformation_ = deviceInformation;
        calculateBuildCapabilities();
    }

    public int maximumTextureSize { get; private set; }

    public int minimumTextureSize { get; private set; }

    public int correctTextureSize(int textureSize)
    {
        // 0 means pick by device. Screens taller than 768 get 4, the two listed older devices get
        // 1, and everything else gets 2.
        if(textureSize == 0)
        {
            if(deviceInformation_.screenHeight > 768)
            {
                textureSize = 4; //x4
            }
            else if(deviceInformation_.iPhoneGeneration == InternalIPhoneGeneration.iPodTouch4Gen || deviceInformation_.iPhoneGeneration == InternalIPhoneGeneration.iPhone3GS) // Low device class
            {
                textureSize = 1; //x1
            }
            else
            {
                textureSize = 2; //x2
            }
        }

        // For example, if only x2 and x4 exist, a request for 1 returns 2. If no test file exists,
        // both bounds stay 0 and every request returns 0.
        if(textureSize < minimumTextureSize)
        {
            return minimumTextureSize;
        }

        if(textureSize > maximumTextureSize)
        {
            return maximumTextureSize;
        }

        return textureSize;
    }

    private void calculateBuildCapabilities()
    {
        // Scales are probed in rising order, so the first hit becomes the minimum and the last hit
        // the maximum.
        for(int i = 1; i <= 4; ++i)
        {
            string path = string.Format(testPathTemplate, i);
            if(storage_.fileExists(path))
            {
                if(maximumTextureSize < i)
                {
                    maximumTextureSize = i;
                }

                if(minimumTextureSize == 0)
                {
                    minimumTextureSize = i;
                }
            }
        }

        storage_.fileExists(string.Empty);
    }

    private IStorage storage_;
    private IDeviceInformation deviceInformation_;

    /// <summary>
    /// {0} is replaced by the scale number. A customTestTemplate given to the constructor overrides
    /// this template.
    /// </summary>
    string testPathTemplate = @"atlases/x{0}/Hellboy1.ktx";
}
