/*
 * Loads a user's photo by passing the id and callback to VALRORIOSocial.getUserPhoto.
 */
using System;
using UnityEngine;

class FacebookPhotoLoader : IPhotoLoader
{
    public void LoadPhoto(string userId, Action<Texture2D> onComplete)
    {
        VALRORIOSocial.getUserPhoto(userId, onComplete);
    }
}
