using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class VectorExt
    {
        // Each component rounded up to a whole number
        public static (int x, int y, int z, int w) CeilToInt(this Vector4 v)
        {
            return (Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z), Mathf.CeilToInt(v.w));
        }
    }
}
