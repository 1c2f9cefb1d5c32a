/*
 * Loads user photos through a static IPhotoLoader and caches obtained textures process-wide, keyed
 * by user id. On a cache miss it uses the loader's texture, or the photo saver's disk copy when
 * the loader returns null. Any texture found is cached and saved to disk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotoLoader {

    static IPhotoLoader _photoLoader = new FacebookPhotoLoader();

    public static IPhotoSaver photoSaver = new PhotoSaver();
    
	static Dictionary<string, Texture2D> photoCache = new Dictionary<string, Texture2D>();

    public static LeaderboardAggregator.Network network {
        // Only Facebook is handled; any other value leaves the current loader in place.
        set {
            switch (value) {
                case LeaderboardAggregator.Network.Facebook:
                    _photoLoader = new FacebookPhotoLoader();
                    break;
            }
        }
    }

    public static void init(LeaderboardAggregator.Network currentNetwork, IPhotoSaver currentPhotoSaver)
    {
        network = currentNetwork;
        photoSaver = currentPhotoSaver;
    }
    
	public static void LoadPhoto(string userId, Action<Texture2D> onComplete)
	{        
		if(photoCache.ContainsKey(userId))
		{
			onComplete(photoCache[userId]);
		}
		else
		{
            _photoLoader.LoadPhoto(userId, texture =>
            {
                // A second request for the same id may finish while this one is pending. The new
                // texture is then destroyed in favour of the cached one, which also keeps Add from
                // throwing on a duplicate key.
                if (photoCache.ContainsKey(userId))
                {
                    MonoBehaviour.Destroy(texture);
                    onComplete(photoCache[userId]);
                    return;
                }

                if (texture != null)
                {
                    texture = processPhoto(texture, userId);
                }
                else
                {
                    texture = photoSaver.LoadFromDisk(userId);
                }

                // A null texture is never cached, so the next request for that id tries the loader
                // again.
                if (photoSaver != null && texture != null)
                {
                    photoCache.Add(userId, texture);
                    photoSaver.SavePhotoOnDisk(texture, userId);
                }

                // onComplete may receive null when neither the loader nor the disk produced a
                // photo.
                onComplete(texture);
            });
		}
	}

    static Texture2D processPhoto(Texture2D texture, string texName)
    {
        return texture;
    }
}
