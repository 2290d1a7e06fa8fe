using System;

namespace TaldaRio
{
    // In TaldaRio itself: its callers (TaldaRio classes) do not all import TaldaRio.Extensions
    public static class ObjectExt
    {
        /// <summary>
        /// Runs the action on the object unless it is null.
        /// </summary>
        public static void Map<T>(this T obj, Action<T> action) where T : class
        {
            if (obj != null)
                action(obj);
        }
    }
}
