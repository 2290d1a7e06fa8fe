using System;
using TaldaRio;
using TaldaRio.Extensions;
using UnityEngine;

/// <summary>
/// A player's picture: the avatar of a user id, on a remote sprite of its own at a scale, an offset and a sorting order.
/// </summary>
public class Avatar : MonoBehaviour
{
	// fade: the time the picture takes to appear; this build draws nothing
	public void InitImage(long id, float scaleX, float scaleY, float fade, Vector3 offset, string sortingLayer, int sortingOrder, Action<bool> onLoaded = null)
	{
		Transform image = transform.Find("AvatarImage");
		if (image == null)
		{
			image = new GameObject("AvatarImage").transform;
			image.SetParent(transform, false);
		}
		image.localPosition = offset;
		image.localScale = new Vector3(scaleX, scaleY, 1f);
		AvatarRemoteSprite sprite = image.GetOrAddComponent<AvatarRemoteSprite>();
		sprite.SetAvatarSprite(id, AvatarRemoteSprite.AvatarType.Auto, delegate(bool success)
		{
			if (success && sprite)
			{
				sprite.RemoteRenderer.sortingLayerName = sortingLayer;
				sprite.RemoteRenderer.sortingOrder = sortingOrder;
			}
			if (onLoaded != null)
			{
				onLoaded(success);
			}
		});
	}
}
