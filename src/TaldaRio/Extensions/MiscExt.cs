using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
        public static System.Collections.Generic.IEnumerable<string> EnumNames(Type enumType)
        {
            return Enum.GetNames(enumType);
        }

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
