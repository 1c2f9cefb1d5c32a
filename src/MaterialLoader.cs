/*
 * Asks AsyncLoader to load the textures of a list of materials at a scale picked for the device
 * class, and raises onLoad once every material has reported back. load and unload are gated by
 * materialLoaderEnabled, and by loaded_ so that repeated calls do nothing. Loading can run from
 * Start and unloading from OnDestroy, depending on the flags.
 */
using UnityEngine;
using System;

public class MaterialLoader : MonoBehaviour
{
    [Serializable]
    public class TextureSizeMap
    {
        public DeviceClass deviceClass;
        public ImageSize imageSize;
    }

    public enum DeviceClass
    {
        Low,
        High
    }

    public enum ImageSize
    {
        Auto = 0,
        x1 = 1,
        x2 = 2,
        x4 = 4
    }

    /// <summary>
    /// Never raised for an empty materials array, since no load callbacks arrive to count down.
    /// </summary>
    public event Action onLoad;
    public bool materialLoaderEnabled;
    public bool loadOnStart;
    public bool unloadOnDestroy;
    public Material[] materials;
    public TextureSizeMap[] textureSize;

    private bool loaded_;
    private int materialCounter_;

    void Start()
    {
        if(loadOnStart)
        {
            load();
        }
    }
    
    void OnDestroy()
    {
        if(unloadOnDestroy)
        {
            unload();
        }
    }

    private void materialHasLoaded(Material material)
    {
        // Counts down from materials.Length; onLoad fires when the last material reports in.
        materialCounter_--;
        if(materialCounter_ == 0 && onLoad != null)
        {
            onLoad();
        }
    }

    public void load()
    {
        if(!materialLoaderEnabled || loaded_) 
        {
            return;
        }

        materialCounter_ = materials.Length;

        var imageSizeValue = imageSize;
        foreach(var info in materials)
        {
            // The enum's value is the scale number passed to the loader: 0 for Auto, or 1, 2 or 4.
            AsyncLoader.instance.loadTexture(info, materialHasLoaded, (int)imageSizeValue);
        }

        // Set right after requests are queued, not on completion, so a second load before textures
        // arrive is ignored.
        loaded_ = true;
    }
    
    public void unload()
    {
        if(!materialLoaderEnabled || !loaded_) 
        {
            return;
        }

        for(int i = 0; i < materials.Length; i++)
        {
            AsyncLoader.instance.unloadTexture(materials[i]);
        }
        loaded_ = false;
    }

    public ImageSize imageSize
    {
        get
        {
            var deviceClassValue = currentDeviceClass;

            var result = defaultImageSize;
            // The first textureSize entry matching the device class wins. With no match, the class
            // default is used.
            foreach(var textureSizeInfo in textureSize)
            {
                if(textureSizeInfo.deviceClass == deviceClassValue)
                {
                    result = textureSizeInfo.imageSize;
                    break;
                }
            }

            return result;
        }
    }
    
    public static ImageSize defaultImageSize
    {
        get
        {
            var imageSize = ImageSize.Auto;
            switch(currentDeviceClass)
            {
                case DeviceClass.Low:
                    imageSize = ImageSize.x2;
                    break;
                case DeviceClass.High:
                default:
                    imageSize = ImageSize.x4;
                    break;
            }
            return imageSize;
        }
    }

    /// <summary>
    /// Always reports High, so defaultImageSize is always x4.
    /// </summary>
    public static DeviceClass currentDeviceClass
    {
        get
        {
            return DeviceClass.High;
        }
    }
}
