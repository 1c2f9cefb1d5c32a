using System;
using System.Collections.Generic;

/// <summary>
/// Gives the player's friends and the player himself.
/// </summary>
public interface IFriendsSource
{
	void requestFriends(Action<IEnumerable<Friend>, Friend> callback);
}
