using System;

namespace TaldaRio.Extensions
{
    public static class StringExt
    {
        // The SHA1 of the UTF-8 text, in lower-case hex
        public static string GenerateSHA1(this string str)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
                return System.BitConverter.ToString(sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// A copy of the string (null stays null).
        /// </summary>
        public static string Copy(this string str)
        {
            return str == null ? null : string.Copy(str);
        }

        public static bool EqualsIgnoreCase(this string str, string other)
        {
            return string.Equals(str, other, StringComparison.OrdinalIgnoreCase);
        }

        // "true" (any case) is true, anything else false
        public static bool ToBool(this string str)
        {
            bool value;
            return bool.TryParse(str, out value) && value;
        }

        /// <summary>
        /// The enum member named by the string; throws when there is none.
        /// </summary>
        public static TEnum ToEnum<TEnum>(this string str) where TEnum : struct
        {
            return (TEnum)Enum.Parse(typeof(TEnum), str, true);
        }
    }
}
