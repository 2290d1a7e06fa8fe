using System.Collections.Generic;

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
                copy.Add(item.GenerateCopy());
            }
            return copy;
        }

        public static T PickRandom<T>(this List<T> list)
        {
            return list[(int)(UnityEngine.Random.value * list.Count) % list.Count];
        }
    }
}
