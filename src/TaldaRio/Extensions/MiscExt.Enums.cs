using System;
using System.Collections.Generic;

namespace TaldaRio.Extensions
{
    public static partial class MiscExt
    {
        /// <summary>
        /// The names of the enum's members, in the order of their values.
        /// </summary>
        public static IEnumerable<string> EnumNames(Type enumType)
        {
            return Enum.GetNames(enumType);
        }
    }
}
