/*
 * Reads typed values out of SmartFox data: ValueOf yields null for a missing key or an
 * out-of-range index, and the getters pass that value with the caller's default to
 * HashtableExt.ConvertOr. GetObject and GetArray cast instead, so a value of another type also
 * gives the default. ToSfsObject goes from JSON text through a Hashtable to an SFSObject, and
 * ToJsonX goes back through ToHashtable and ToPlain.
 */
using System.Collections;
using Sfs2X.Entities.Data;

namespace TaldaRio.Extensions
{
    /// <summary>
    /// Reads of SFSObject / SFSArray values with a default for missing entries; numbers are converted to the asked type.
    /// Keys are plain keys, dots included ("multiplier.dailyBonus").
    /// </summary>
    public static class SFSExt
    {
        private static object ValueOf(ISFSObject obj, string key)
        {
            // ContainsKey is checked first so a missing key gives null, which every getter turns
            // into its default.
            return obj.ContainsKey(key) ? obj.GetData(key).Data : null;
        }

        private static object ValueOf(ISFSArray arr, int index)
        {
            // A negative index or one at or past Size gives null; for example, index 3 of a
            // three-element array falls back to the default.
            return index >= 0 && index < arr.Size() ? arr.GetWrappedElementAt(index).Data : null;
        }

        public static string GetString(this ISFSObject obj, string key, string def)
        {
            return HashtableExt.ConvertOr(ValueOf(obj, key), def);
        }

        public static int GetInt(this ISFSObject obj, string key, int def)
        {
            return HashtableExt.ConvertOr(ValueOf(obj, key), def);
        }

        public static long GetLong(this ISFSObject obj, string key, long def)
        {
            return HashtableExt.ConvertOr(ValueOf(obj, key), def);
        }

        public static double GetDouble(this ISFSObject obj, string key, double def)
        {
            return HashtableExt.ConvertOr(ValueOf(obj, key), def);
        }

        public static ISFSObject GetObject(this ISFSObject obj, string key, ISFSObject def)
        {
            // The `as` cast also gives def when the key holds a value that is not an object, such
            // as a string or a number.
            return ValueOf(obj, key) as ISFSObject ?? def;
        }

        public static ISFSArray GetArray(this ISFSObject obj, string key, ISFSArray def)
        {
            return ValueOf(obj, key) as ISFSArray ?? def;
        }

        public static string GetString(this ISFSArray arr, int index, string def)
        {
            return HashtableExt.ConvertOr(ValueOf(arr, index), def);
        }

        public static int GetInt(this ISFSArray arr, int index, int def)
        {
            return HashtableExt.ConvertOr(ValueOf(arr, index), def);
        }

        public static long GetLong(this ISFSArray arr, int index, long def)
        {
            return HashtableExt.ConvertOr(ValueOf(arr, index), def);
        }

        public static ISFSObject GetObject(this ISFSArray arr, int index, ISFSObject def)
        {
            return ValueOf(arr, index) as ISFSObject ?? def;
        }

        /// <summary>
        /// SFSObject from JSON text; null on invalid JSON.
        /// </summary>
        public static ISFSObject ToSfsObject(this string json)
        {
            // A null Hashtable from the parse is passed on as null instead of being converted.
            var hash = json.FromJSONString();
            return hash != null ? hash.ToSfsObject() : null;
        }

        /// <summary>
        /// JSON text of the object (the values only, without SFS type tags).
        /// </summary>
        public static string ToJsonX(this ISFSObject obj)
        {
            return ToHashtable(obj).ToJSONString();
        }

        /// <summary>
        /// Each value is flattened by ToPlain, so nested objects and arrays become Hashtables and
        /// ArrayLists at every depth.
        /// </summary>
        private static Hashtable ToHashtable(ISFSObject obj)
        {
            var hash = new Hashtable();
            foreach (var key in obj.GetKeys())
                hash[key] = ToPlain(obj.GetData(key).Data);
            return hash;
        }

        /// <summary>
        /// For example, {"a":[1,{"b":2}]} becomes a Hashtable whose "a" is an ArrayList holding 1
        /// and a Hashtable with b=2; scalars are returned unchanged.
        /// </summary>
        private static object ToPlain(object value)
        {
            var obj = value as ISFSObject;
            if (obj != null)
                return ToHashtable(obj);

            var arr = value as ISFSArray;
            if (arr == null)
                return value;

            var list = new ArrayList();
            for (var i = 0; i < arr.Size(); i++)
                list.Add(ToPlain(arr.GetWrappedElementAt(i).Data));
            return list;
        }
    }
}
