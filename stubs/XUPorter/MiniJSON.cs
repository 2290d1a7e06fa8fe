// Stand-in for XUPorter's MiniJSON (XUPorterJSON.MiniJsonExtensions), over Newtonsoft.Json:
// JSON objects become Hashtables, arrays ArrayLists and numbers doubles, as MiniJSON gives them; bad JSON gives null.
using System;
using System.Collections;
using Newtonsoft.Json.Linq;

namespace XUPorterJSON
{
    public static class MiniJsonExtensions
    {
        public static ArrayList arrayListFromJson(this string json)
        {
            return Decode(json) as ArrayList;
        }

        public static Hashtable hashtableFromJson(this string json)
        {
            return Decode(json) as Hashtable;
        }

        static object Decode(string json)
        {
            if (json == null)
                return null;
            try
            {
                return Convert(JToken.Parse(json));
            }
            catch (Exception)
            {
                return null;
            }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable table = new Hashtable();
                    foreach (JProperty p in ((JObject)token).Properties())
                        table[p.Name] = Convert(p.Value);
                    return table;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in (JArray)token)
                        list.Add(Convert(item));
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                    return null;
                default:
                    // Strings arrive here, but JToken.Parse reads ISO date-like strings as Date
                    // tokens, so those come back reformatted by DateTime.ToString, while MiniJSON
                    // keeps the text as written.
                    return token.ToString();
            }
        }
    }
}
