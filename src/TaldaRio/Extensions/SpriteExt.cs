using UnityEngine;

namespace TaldaRio.Extensions
{
	public static class SpriteExt
	{
		/// <summary>
		/// The world bounds of all the sprites of the object and its children (empty at its position when it has none).
		/// </summary>
		public static Bounds GetMaxBounds(this GameObject obj)
		{
			tk2dBaseSprite[] sprites = obj.GetComponentsInChildren<tk2dBaseSprite>();
			// Seeding the bounds at the first sprite's center with zero size keeps the object's
			// own position out of the result. With no sprites, the result is a zero-size box at
			// the object.
			Bounds bounds = new Bounds(sprites.Length > 0 ? sprites[0].transform.position + sprites[0].GetBounds().center : obj.transform.position, Vector3.zero);
			foreach (tk2dBaseSprite sprite in sprites)
			{
				Bounds local = sprite.GetBounds();
				// Each sprite's local min and max are shifted by its position only.
				bounds.Encapsulate(sprite.transform.position + local.min);
				bounds.Encapsulate(sprite.transform.position + local.max);
			}
			return bounds;
		}

		public static Bounds GetMaxBounds(this Component component)
		{
			return component.gameObject.GetMaxBounds();
		}

		// Whether the component's object is shown: active, and its renderer (if it has one) enabled
		public static bool IsVisible(this Component component)
		{
			Renderer renderer = component.GetComponent<Renderer>();
			return component.gameObject.activeInHierarchy && (renderer == null || renderer.enabled);
		}
	}
}
