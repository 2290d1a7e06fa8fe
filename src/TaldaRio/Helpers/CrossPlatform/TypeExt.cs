/*
 * Wraps Type.IsAssignableFrom as an extension method, called as type.IsAssignableFromX(other).
 */
using System;

namespace TaldaRio.Helpers.CrossPlatform
{
    public static class TypeExt
    {
        public static bool IsAssignableFromX(this Type type, Type other)
        {
            return type.IsAssignableFrom(other);
        }
    }
}
