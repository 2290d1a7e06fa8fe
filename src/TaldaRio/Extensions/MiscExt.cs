using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TaldaRio.Extensions
{
    public static class MiscExt
    {
        /// <summary>
        /// Parses a JSON object: nested objects become Hashtables, arrays ArrayLists, integers long and reals double.
        /// Returns null when the text is not a JSON object.
        /// </summary>
        public static Hashtable FromJSONString(this string json)
        {
            if (json == null)
                return null;

            try
            {
                var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                var token = JToken.ReadFrom(reader);
                if (reader.Read())
                    return null;
                return FromToken(token) as Hashtable;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var hash = new Hashtable();
                    foreach (var prop in (JObject)token)
                        hash[prop.Key] = FromToken(prop.Value);
                    return hash;
                case JTokenType.Array:
                    var list = new ArrayList();
                    foreach (var item in (JArray)token)
                        list.Add(FromToken(item));
                    return list;
                default:
                    return ((JValue)token).Value;
            }
        }

        /// <summary>
        /// The names of the enum's members, in the order of their values.
        /// </summary>
        public static IEnumerable<string> EnumNames(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

        /// <summary>
        /// The function's result on the object, or the default when the object is null.
        /// </summary>
        public static TOut NullChain<TIn, TOut>(this TIn obj, Func<TIn, TOut> f) where TIn : class
        {
            return obj == null ? default(TOut) : f(obj);
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue def)
        {
            TValue value;
            return dict.TryGetValue(key, out value) ? value : def;
        }

        public static T? Box<T>(this T value) where T : struct
        {
            return value;
        }

        public static IEnumerable EnumValues(this Type enumType)
        {
            return Enum.GetValues(enumType);
        }

        /// <summary>
        /// Whether the enum value holds all the bits of the flag.
        /// </summary>
        public static bool Has<T>(this T value, byte flag) where T : struct, IConvertible
        {
            return (value.ToByte(CultureInfo.InvariantCulture) & flag) == flag;
        }

        // Calls the function if there is one; null otherwise
        public static object SafeApply(this Func<bool, object, object> func, bool arg1, object arg2)
        {
            return func == null ? null : func(arg1, arg2);
        }

        public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            if (action != null)
                action(arg1, arg2);
        }

        /// <summary>
        /// Runs the action after the given seconds of game time, unless the behaviour is gone by then.
        /// </summary>
        public static void WaitForSecondsAndExec(this MonoBehaviour behaviour, float seconds, Action action)
        {
            behaviour.StartCoroutine(WaitAndExec(seconds, action));
        }

        private static IEnumerator WaitAndExec(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>
        /// The world bounds of the object's sprites and those of its children.
        /// </summary>
        public static Bounds GetBounds(this GameObject obj)
        {
            Bounds bounds = new Bounds(obj.transform.position, Vector3.zero);
            foreach (tk2dBaseSprite sprite in obj.GetComponentsInChildren<tk2dBaseSprite>(true))
            {
                Bounds local = sprite.GetBounds();
                bounds.Encapsulate(new Bounds(sprite.transform.position + local.center, local.size));
            }
            return bounds;
        }

        public static void SetSortingLayer(this GameObject obj, string layer)
        {
            obj.GetComponent<Renderer>().Map(r => r.sortingLayerName = layer);
        }

        public static void SetSortingOrder(this GameObject obj, int order)
        {
            obj.GetComponent<Renderer>().Map(r => r.sortingOrder = order);
        }
    }

    public static class TimeDateExt
    {
        public static TimeSpan Minutes(int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }
    }
}
