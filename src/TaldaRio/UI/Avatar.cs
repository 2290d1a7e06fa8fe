using System;
using TaldaRio;
using UnityEngine;

/// <summary>
/// A player's picture: the avatar of a user id, loaded from the CDN through an AvatarRemoteSprite on the object.
/// </summary>
public class Avatar : MonoBehaviour
{
	public long UserId { get; private set; }

	public void InitImage(long id, float scaleX, float scaleY, float fade, Vector3 offset, string sortingLayer, int sortingOrder, Action<bool> onLoaded = null)
	{
		UserId = id;
		AvatarRemoteSprite sprite = GetComponent<AvatarRemoteSprite>() ?? gameObject.AddComponent<AvatarRemoteSprite>();
		sprite.SetAvatarSprite(id, AvatarRemoteSprite.AvatarType.Auto, onLoaded);
	}

	// A picture from a URL (a Facebook friend's); its place in a list (pos) and size (pixels) only lay it out
	public void InitImage(string url, float scaleX, float scaleY, float fade, Vector3 offset, string sortingLayer, int sortingOrder, int size, int pos)
	{
		RemoteSprite sprite = GetComponent<RemoteSprite>() ?? gameObject.AddComponent<RemoteSprite>();
		sprite.SetSprite(url);
	}
}
