using UnityEngine;

namespace TaldaRio.UI
{
	/// <summary>
	/// The bounds of an object worked out from the sprites under it, in world space.
	/// </summary>
	public class ProceduralBounds : MonoBehaviour
	{
		// The box that holds every sprite of the object and its children
		public Bounds GetMaxBounds()
		{
			// Starts as a point at the object's position, so that position is always inside, even
			// with no sprites.
			Bounds max = new Bounds(transform.position, Vector3.zero);
			foreach (tk2dBaseSprite sprite in GetComponentsInChildren<tk2dBaseSprite>())
			{
				Bounds local = sprite.GetBounds();
				// All four corners are transformed, so a rotated or scaled sprite is fully
				// covered. Inactive sprites are left out.
				max.Encapsulate(sprite.transform.TransformPoint(local.min));
				max.Encapsulate(sprite.transform.TransformPoint(local.max));
				max.Encapsulate(sprite.transform.TransformPoint(new Vector3(local.min.x, local.max.y, local.center.z)));
				max.Encapsulate(sprite.transform.TransformPoint(new Vector3(local.max.x, local.min.y, local.center.z)));
			}
			return max;
		}
	}
}
