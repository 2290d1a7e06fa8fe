/*
 * Mixed helpers for chaining coroutines, reading string arrays from SFS objects and checking
 * collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class CoroutineExt
    {
        /// <summary>
        /// Runs the routines one after the other (null ones are skipped).
        /// </summary>
        public static IEnumerator Chain(this MonoBehaviour behaviour, params IEnumerator[] routines)
        {
            foreach (IEnumerator routine in routines)
            {
                // Yielding a nested IEnumerator in a Unity coroutine waits for it to finish before
                // the next one starts.
                if (routine != null)
                    yield return routine;
            }
        }

        public static string[] GetStringArray(this ISFSObject obj, string key, string[] def)
        {
            // A missing key and data that is not a string array both give def.
            return obj.ContainsKey(key) ? obj.GetData(key).Data as string[] ?? def : def;
        }

        public static int Count<T>(this ICollection<T> collection)
        {
            return collection.Count;
        }

        public static bool InRange<T>(this T[] array, int index)
        {
            // Example: for a length of 3, indexes 0 to 2 are in range, and -1 and 3 are not.
            return index >= 0 && index < array.Length;
        }
    }
}
