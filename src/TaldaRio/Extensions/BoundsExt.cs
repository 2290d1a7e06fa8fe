using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class BoundsExt
    {
        /// <summary>
        /// The world bounds of the shown sprites of the object and its children (empty at its position without any).
        /// </summary>
        public static Bounds GetMaxBounds(this Component component)
        {
            Bounds max = new Bounds(component.transform.position, Vector3.zero);
            bool first = true;
            foreach (tk2dBaseSprite sprite in component.GetComponentsInChildren<tk2dBaseSprite>())
            {
                Bounds bounds = sprite.GetBounds();
                bounds.center += sprite.transform.position;
                if (first)
                    max = bounds;
                else
                    max.Encapsulate(bounds);
                first = false;
            }
            return max;
        }

        // Inside the box in x and y, whatever its depth
        public static bool Contains2D(this Bounds bounds, Vector2 point)
        {
            return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
        }

        public static bool IsVisible(this Component component)
        {
            return component.gameObject.activeInHierarchy;
        }
    }
}
