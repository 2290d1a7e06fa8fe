using System;
using UnityEngine;

/// <summary>
/// A player's picture: the avatar of a user id, at a scale, an offset and a sorting order.
/// </summary>
public class Avatar : MonoBehaviour
{
	public long UserId { get; private set; }

	public void InitImage(long id, float scaleX, float scaleY, float fade, Vector3 offset, string sortingLayer, int sortingOrder, Action<bool> onLoaded = null)
	{
		UserId = id;
		transform.localScale = new Vector3(scaleX, scaleY, 1f);
	}
}
