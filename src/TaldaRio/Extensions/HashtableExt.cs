/*
 * Reads typed values out of Hashtables and turns Hashtables into SmartFox objects. The typed
 * getters all go through ConvertOr, which falls back to the default instead of throwing.
 * ToSfsObject, ToSfsArray and ToSfsData recurse through nested tables and lists.
 */
using System;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Sfs2X.Entities.Data;

namespace TaldaRio.Extensions
{
    public static class HashtableExt
    {
        /// <summary>
        /// Returns the value of the key as T (numbers converted), or def when it is missing, null or not convertible.
        /// </summary>
        public static T Get<T>(this Hashtable hash, object key, T def)
        {
            return ConvertOr(hash[key], def);
        }

        internal static T ConvertOr<T>(object value, T def)
        {
            // A value already of type T comes back as it is; null never matches and falls through
            // to def.
            if (value is T)
                return (T)value;
            if (!(value is IConvertible))
                return def;

            try
            {
                // Invariant culture, so a string "1.5" reads as a double on any device locale.
                // Example: a long 7 read as int gives 7, and "abc" gives def.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return def;
            }
        }

        public static T GetOrDefault<T>(this Hashtable hash, object key, T def)
        {
            // Get itself indexes the table and so needs a non-null one.
            return hash == null ? def : Get(hash, key, def);
        }

        public static string GetString(this Hashtable hash, object key, string def)
        {
            return Get(hash, key, def);
        }

        public static int GetInt(this Hashtable hash, object key, int def)
        {
            return Get(hash, key, def);
        }

        public static bool GetBool(this Hashtable hash, object key, bool def)
        {
            return Get(hash, key, def);
        }

        public static string ToJSONString(this Hashtable hash)
        {
            return JsonConvert.SerializeObject(hash);
        }

        public static ISFSObject ToSfsObject(this Hashtable hash)
        {
            var obj = new SFSObject();
            foreach (DictionaryEntry entry in hash)
                obj.Put(entry.Key.ToString(), ToSfsData(entry.Value));
            return obj;
        }

        private static ISFSArray ToSfsArray(IList list)
        {
            var arr = new SFSArray();
            foreach (var item in list)
                arr.Add(ToSfsData(item));
            return arr;
        }

        private static SFSDataWrapper ToSfsData(object value)
        {
            // Order matters: only the listed number types keep their type, and anything else, such
            // as a byte or a decimal, is sent as its ToString text.
            if (value == null) return new SFSDataWrapper(SFSDataType.NULL, null);
            if (value is bool) return new SFSDataWrapper(SFSDataType.BOOL, value);
            if (value is int) return new SFSDataWrapper(SFSDataType.INT, value);
            if (value is long) return new SFSDataWrapper(SFSDataType.LONG, value);
            if (value is float) return new SFSDataWrapper(SFSDataType.FLOAT, value);
            if (value is double) return new SFSDataWrapper(SFSDataType.DOUBLE, value);
            if (value is Hashtable) return new SFSDataWrapper(SFSDataType.SFS_OBJECT, ((Hashtable)value).ToSfsObject());
            // Arrays and ArrayLists both count as IList and become SFS arrays, item by item.
            if (value is IList) return new SFSDataWrapper(SFSDataType.SFS_ARRAY, ToSfsArray((IList)value));
            return new SFSDataWrapper(SFSDataType.UTF_STRING, value.ToString());
        }
    }
}
