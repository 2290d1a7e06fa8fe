/*
 * List helpers for copying, checking emptiness, choosing a minimum and picking at random.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaldaRio.Extensions
{
    public static class ListExt
    {
        /// <summary>
        /// A new list holding a copy of each item.
        /// </summary>
        public static List<T> GenerateListCopy<T>(this List<T> list) where T : ICopyable<T>
        {
            var copy = new List<T>(list.Count);
            foreach (var item in list)
            {
                // The new list holds whatever GenerateCopy returns for each item, in the same
                // order.
                copy.Add(item.GenerateCopy());
            }
            return copy;
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return !items.Any();
        }

        /// <summary>
        /// The item with the least key, or def when there is none.
        /// </summary>
        public static T MinOnOrDef<T>(this IEnumerable<T> items, T def, Func<T, int> key)
        {
            var min = def;
            var minKey = int.MaxValue;
            var found = false;
            foreach (var item in items)
            {
                var k = key(item);
                // found lets an item whose key is int.MaxValue still win, and ties keep the
                // earliest. Example: keys 3, 1, 1 pick the second item; no items give def.
                if (!found || k < minKey)
                {
                    min = item;
                    minKey = k;
                    found = true;
                }
            }
            return min;
        }

        public static T PickRandom<T>(this List<T> list)
        {
            // Random.Range with ints excludes its maximum, so indexes run from 0 to Count - 1; the
            // list must not be empty.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
