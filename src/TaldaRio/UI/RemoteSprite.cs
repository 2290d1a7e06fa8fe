/*
 * Downloads an image URL through the game's DownloadController and, on success, draws it on a
 * SpriteRenderer on a child object that it creates on first use; a non-null onLoaded is told
 * whether the download succeeded.
 */
using System;
using UnityEngine;

namespace TaldaRio
{
	/// <summary>
	/// Shows an image from the CDN, loaded through the DownloadController, on a sprite renderer of its own under its object.
	/// </summary>
	public class RemoteSprite : MonoBehaviour
	{
		public DownloadController.CacheType CacheType = DownloadController.CacheType.VersionMem;

		public Renderer RemoteRenderer { get; private set; }

		public void SetSprite(string url, Action<bool> onLoaded = null)
		{
			Download(url, CacheType, null, onLoaded);
		}

		internal void Download(string url, DownloadController.CacheType cacheType, object cacheValue, Action<bool> onLoaded)
		{
			GameController.Instance.DownloadController.DownloadImage(url, cacheType, cacheValue, delegate(bool success, Texture2D texture)
			{
				// The check on this skips drawing if the component was destroyed during the
				// download, but onLoaded is still called.
				if (success && this)
				{
					Show(texture);
				}
				if (onLoaded != null)
				{
					onLoaded(success);
				}
			});
		}

		private void Show(Texture2D texture)
		{
			// The child is made once and reused, so a later image replaces the sprite (centred
			// pivot, 100 pixels per unit) rather than adding another renderer.
			if (RemoteRenderer == null)
			{
				GameObject holder = new GameObject("RemoteRenderer");
				holder.transform.SetParent(transform, false);
				RemoteRenderer = holder.AddComponent<SpriteRenderer>();
			}
			((SpriteRenderer)RemoteRenderer).sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
		}
	}
}
