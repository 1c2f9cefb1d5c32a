using System;
using UnityEngine;

/// <summary>
/// Fetches a user's photo from a social network.
/// </summary>
public interface IPhotoLoader
{
	void LoadPhoto(string userId, Action<Texture2D> onComplete);
}
