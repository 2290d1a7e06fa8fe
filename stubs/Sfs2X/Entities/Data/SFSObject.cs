// Stands in for the SmartFoxServer 2X client API (Sfs2X): SFSObject, a real key/value container of typed values.
using System.Collections.Generic;
using System.Text;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
	public class SFSObject : ISFSObject
	{
		private readonly Dictionary<string, SFSDataWrapper> dataHolder = new Dictionary<string, SFSDataWrapper>();

		public static SFSObject NewInstance()
		{
			return new SFSObject();
		}

		private object Value(string key)
		{
			SFSDataWrapper w;
			return dataHolder.TryGetValue(key, out w) ? w.Data : null;
		}

		public bool ContainsKey(string key)
		{
			return dataHolder.ContainsKey(key);
		}

		public string[] GetKeys()
		{
			return new List<string>(dataHolder.Keys).ToArray();
		}

		public int Size()
		{
			return dataHolder.Count;
		}

		public string GetDump()
		{
			var sb = new StringBuilder();
			foreach (var kv in dataHolder) SFSData.Dump(sb, kv.Key, kv.Value, 0);
			return sb.ToString();
		}

		public SFSDataWrapper GetData(string key)
		{
			SFSDataWrapper w;
			return dataHolder.TryGetValue(key, out w) ? w : null;
		}

		public void Put(string key, SFSDataWrapper val)
		{
			dataHolder[key] = val;
		}

		public bool GetBool(string key) { return SFSData.As<bool>(Value(key)); }
		public byte GetByte(string key) { return SFSData.As<byte>(Value(key)); }
		public short GetShort(string key) { return SFSData.As<short>(Value(key)); }
		public int GetInt(string key) { return SFSData.As<int>(Value(key)); }
		public long GetLong(string key) { return SFSData.As<long>(Value(key)); }
		public string GetUtfString(string key) { return SFSData.As<string>(Value(key)); }
		public ByteArray GetByteArray(string key) { return SFSData.As<ByteArray>(Value(key)); }
		public ISFSArray GetSFSArray(string key) { return SFSData.As<ISFSArray>(Value(key)); }
		public ISFSObject GetSFSObject(string key) { return SFSData.As<ISFSObject>(Value(key)); }
		public void PutBool(string key, bool val) { Put(key, new SFSDataWrapper(SFSDataType.BOOL, val)); }
		public void PutUtfStringArray(string key, string[] val) { Put(key, new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, val)); }
		public void PutByte(string key, byte val) { Put(key, new SFSDataWrapper(SFSDataType.BYTE, val)); }
		public void PutShort(string key, short val) { Put(key, new SFSDataWrapper(SFSDataType.SHORT, val)); }
		public void PutInt(string key, int val) { Put(key, new SFSDataWrapper(SFSDataType.INT, val)); }
		public void PutLong(string key, long val) { Put(key, new SFSDataWrapper(SFSDataType.LONG, val)); }
		public void PutDouble(string key, double val) { Put(key, new SFSDataWrapper(SFSDataType.DOUBLE, val)); }
		public void PutUtfString(string key, string val) { Put(key, new SFSDataWrapper(SFSDataType.UTF_STRING, val)); }
		public void PutByteArray(string key, ByteArray val) { Put(key, new SFSDataWrapper(SFSDataType.BYTE_ARRAY, val)); }
		public void PutSFSArray(string key, ISFSArray val) { Put(key, new SFSDataWrapper(SFSDataType.SFS_ARRAY, val)); }
		public void PutSFSObject(string key, ISFSObject val) { Put(key, new SFSDataWrapper(SFSDataType.SFS_OBJECT, val)); }
	}
}
