// Stands in for the SmartFoxServer 2X client API (Sfs2X): value conversion, JSON form, dump and the typed
// line form that the client stand-in and the game server stand-in exchange (instead of the binary protocol).
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Newtonsoft.Json.Linq;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	internal static class SFSData
	{
		// A stored value as the asked type: numbers convert between their kinds, arrays element by element.
		public static T As<T>(object data)
		{
			if (data == null) return default(T);
			if (data is T) return (T)data;
			Type t = typeof(T);
			// Numeric kinds convert with Convert.ChangeType in the invariant culture, so a stored
			// long read as int, or an int read as long, succeeds where a plain unboxing cast would
			// throw.
			if (t.IsPrimitive && data is IConvertible) return (T)Convert.ChangeType(data, t, CultureInfo.InvariantCulture);
			if (t.IsArray && (data is Array || data is ISFSArray))
			{
				Type et = t.GetElementType();
				var src = new ArrayList();
				foreach (object o in (IEnumerable)data) src.Add(o);
				Array dst = Array.CreateInstance(et, src.Count);
				for (int i = 0; i < src.Count; i++)
					dst.SetValue(src[i] == null || et == typeof(string) ? src[i] : Convert.ChangeType(src[i], et, CultureInfo.InvariantCulture), i);
				return (T)(object)dst;
			}
			return (T)data;
		}

		// Typed form, kept whole across the loopback line: [type, value].
		public static JToken ToTyped(SFSDataWrapper w)
		{
			object v = w.Data;
			switch ((SFSDataType)w.Type)
			{
				case SFSDataType.SFS_OBJECT:
					var jo = new JObject();
					var obj = (ISFSObject)v;
					foreach (string key in obj.GetKeys()) jo[key] = ToTyped(obj.GetData(key));
					return new JArray(w.Type, jo);
				case SFSDataType.SFS_ARRAY:
					var ja = new JArray();
					var arr = (ISFSArray)v;
					for (int i = 0; i < arr.Size(); i++) ja.Add(ToTyped(arr.GetWrappedElementAt(i)));
					return new JArray(w.Type, ja);
				case SFSDataType.BYTE_ARRAY:
					return new JArray(w.Type, Convert.ToBase64String(((ByteArray)v).Bytes));
				default:
					return new JArray(w.Type, v == null ? JValue.CreateNull() : JToken.FromObject(v));
			}
		}

		public static SFSDataWrapper FromTyped(JToken tok)
		{
			var type = (SFSDataType)tok[0].Value<int>();
			JToken v = tok[1];
			switch (type)
			{
				case SFSDataType.NULL: return new SFSDataWrapper(type, null);
				case SFSDataType.BOOL: return new SFSDataWrapper(type, v.Value<bool>());
				case SFSDataType.BYTE: return new SFSDataWrapper(type, v.Value<byte>());
				case SFSDataType.SHORT: return new SFSDataWrapper(type, v.Value<short>());
				case SFSDataType.INT: return new SFSDataWrapper(type, v.Value<int>());
				case SFSDataType.LONG: return new SFSDataWrapper(type, v.Value<long>());
				case SFSDataType.FLOAT: return new SFSDataWrapper(type, v.Value<float>());
				case SFSDataType.DOUBLE: return new SFSDataWrapper(type, v.Value<double>());
				case SFSDataType.BYTE_ARRAY: return new SFSDataWrapper(type, new ByteArray(Convert.FromBase64String(v.Value<string>())));
				case SFSDataType.BOOL_ARRAY: return new SFSDataWrapper(type, v.ToObject<bool[]>());
				case SFSDataType.INT_ARRAY: return new SFSDataWrapper(type, v.ToObject<int[]>());
				case SFSDataType.LONG_ARRAY: return new SFSDataWrapper(type, v.ToObject<long[]>());
				case SFSDataType.DOUBLE_ARRAY: return new SFSDataWrapper(type, v.ToObject<double[]>());
				case SFSDataType.UTF_STRING_ARRAY: return new SFSDataWrapper(type, v.ToObject<string[]>());
				case SFSDataType.SFS_OBJECT:
					var obj = new SFSObject();
					foreach (var p in (JObject)v) obj.Put(p.Key, FromTyped(p.Value));
					return new SFSDataWrapper(type, obj);
				case SFSDataType.SFS_ARRAY:
					var arr = new SFSArray();
					foreach (JToken t in (JArray)v) arr.Add(FromTyped(t));
					return new SFSDataWrapper(type, arr);
				default: return new SFSDataWrapper(type, v.Value<string>());
			}
		}

		// Dump: one "(type) key: value" line per value, nested containers indented.
		public static void Dump(StringBuilder sb, string key, SFSDataWrapper w, int depth)
		{
			sb.Append('\t', depth).Append('(').Append(((SFSDataType)w.Type).ToString().ToLowerInvariant()).Append(')');
			if (key != null) sb.Append(' ').Append(key).Append(':');
			object v = w.Data;
			var obj = v as ISFSObject;
			var arr = v as ISFSArray;
			if (obj != null)
			{
				sb.Append('\n');
				foreach (string k in obj.GetKeys()) Dump(sb, k, obj.GetData(k), depth + 1);
			}
			else if (arr != null)
			{
				sb.Append('\n');
				for (int i = 0; i < arr.Size(); i++) Dump(sb, null, arr.GetWrappedElementAt(i), depth + 1);
			}
			else
			{
				if (v is ByteArray) v = ((ByteArray)v).Bytes;
				var a = v as Array;
				if (a != null)
				{
					var parts = new string[a.Length];
					for (int i = 0; i < a.Length; i++) parts[i] = Convert.ToString(a.GetValue(i), CultureInfo.InvariantCulture);
					sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
				}
				else sb.Append(' ').Append(v == null ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture));
				sb.Append('\n');
			}
		}
	}
}
