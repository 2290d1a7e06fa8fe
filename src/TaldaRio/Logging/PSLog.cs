using System;
using System.Collections.Generic;
using UnityEngine;

namespace TaldaRio
{
    /// <summary>
    /// Logging by category: each category can be enabled or suppressed at run time
    /// </summary>
    public static class PSLog
    {
        // Categories off until enabled (secrets stay out of the log by default)
        private static readonly HashSet<string> suppressed = new HashSet<string> { CommonLogCategories.AuthSecret.ToString() };

        private static readonly Action<string> none = _ => { };

        public static bool IsEnabled(string cat)
        {
            return !suppressed.Contains(cat);
        }

        public static bool IsEnabled(Enum cat)
        {
            return IsEnabled(cat.ToString());
        }

        public static void EnableLogCat(string cat)
        {
            suppressed.Remove(cat);
        }

        public static void SuppressLogCat(string cat)
        {
            suppressed.Add(cat);
        }

        /// <summary>Log line of the category (nothing when suppressed, unless forced)</summary>
        public static Action<string> L(Enum cat, bool force = false)
        {
            return force || IsEnabled(cat) ? new Action<string>(Debug.Log) : none;
        }

        /// <summary>Debug line of the category</summary>
        public static Action<string> D(Enum cat, bool force = false)
        {
            return L(cat, force);
        }

        /// <summary>Warning of the category</summary>
        public static Action<string> W(Enum cat, bool force = false)
        {
            return force || IsEnabled(cat) ? new Action<string>(Debug.LogWarning) : none;
        }

        /// <summary>Error of the category</summary>
        public static Action<string> E(Enum cat, bool force = false)
        {
            return force || IsEnabled(cat) ? new Action<string>(Debug.LogError) : none;
        }

        public static string Format(Enum cat, string fmt, params object[] args)
        {
            return string.Format("[{0}] {1}", cat, args == null || args.Length == 0 ? fmt : string.Format(fmt, args));
        }

        /// <summary>Format with arguments built only when asked for</summary>
        public static string Format(Enum cat, string fmt, Func<object[]> args)
        {
            return Format(cat, fmt, args());
        }
    }
}
