using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class BoundsExt
    {
        // Inside the box in x and y, whatever its depth
        public static bool Contains2D(this Bounds bounds, Vector2 point)
        {
            return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
        }
    }
}
